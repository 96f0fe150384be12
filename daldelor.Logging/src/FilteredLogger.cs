using System;
using System.Collections.Generic;

namespace daldelor.Logging
{
    /// <summary>
    /// pseudo parent class that can be used to let one instance decide what to do with log levels
    /// </summary>
    /// <example>
    /// <![CDATA[ 
    /// [TestClass]
    ///  public class UnitTest1
    /// {
    ///     #region Additional test attributes
    ///     //
    ///     // You can use the following additional attributes as you write your tests:
    ///     //
    ///     // Use ClassInitialize to run code before running the first test in the class
    ///     [ClassInitialize()]
    ///     public static void MyClassInitialize(TestContext testContext)
    ///     {
    ///         var fileLogger = new FileLogger("logs\\log_{0}_FilteredLoggerDemo.txt", 10, 1);
    ///         fileLogger.GetCallsiteFromStack = true;
    /// 
    ///         FilteredLogger flog = new FilteredLogger(fileLogger, Filter.Pass);
    ///         flog[LogLevel.Debug] = Filter.Pass;
    ///         flog[LogLevel.Trace] = Filter.Pass;
    ///         flog[LogLevel.Verbose] = Filter.Discard;
    /// 
    ///         logger = flog;
    ///     }
    ///    //write log entries
    /// }
    ///   ]]>
    /// </example>
    public class FilteredLogger : ILogger, IDisposable
    {
        /// <summary>
        /// Every entry that passes the filter goes to this one logger.
        /// </summary>
        private ILogger _baseLogger;
        private Dictionary<LogLevel, Filter> _filter = new Dictionary<LogLevel, Filter>();
        private Filter _defaultFilter;

        #region Konstruktoren und Destruktoren

        public FilteredLogger(ILogger baseLogger, Filter defaultFilter)
        {
            if (baseLogger == null)
            {
                throw new ArgumentNullException("baseLogger");
            }
            _baseLogger = baseLogger;
            _defaultFilter = defaultFilter;
        }
        #endregion


        public Filter this[LogLevel logLevel]
        {
            // Levels that were never set fall back to the default filter given to the constructor.
            get { return _filter.ContainsKey(logLevel) ? _filter[logLevel] : _defaultFilter; }
            set
            {
                // Setting a level adds or replaces it. There is no removal, so reverting a level
                // means setting it to the default value.
                if (_filter.ContainsKey(logLevel))
                {
                    _filter[logLevel] = value;
                }
                else
                {
                    _filter.Add(logLevel, value);
                }

            }
        }

        #region ILogger Members

        public void Flush()
        {
            _baseLogger.Flush();
        }

        public String CycleLogFiles()
        {
            return _baseLogger.CycleLogFiles();
        }

        public void Write(LogLevel logLevel, String message)
        {
            if (this[logLevel] == Filter.Discard)
            {
                return;
            }

            _baseLogger.Write(logLevel, message);
        }

        [Obsolete("Siehe Kommentar in ILogger.Write...")]
        public void Write(LogLevel logLevel, String format, params Object[] args)
        {
            if (this[logLevel] == Filter.Discard)
            {
                return;
            }

            // A single string argument is taken as the callsite, not as a format argument. This
            // matches the handling in Logger.Write.
            if ((args != null) && (args.Length == 1) && (args[0] is String))
            {
                //behebt Issue-25
                write(logLevel, format, args[0] as String);
            }
            else
            {
                _baseLogger.Write(logLevel, format, args);
            }
        }

        public void WriteFormatted(LogLevel logLevel, string format, params object[] args)
        {
            if (this[logLevel] == Filter.Discard)
            {
                return;
            }

            _baseLogger.WriteFormatted(logLevel, format, args);
        }

        private void write(LogLevel logLevel, string message, string callsite)
        {
            // The check repeats here because the public three-argument Write also enters at this
            // point.
            if (this[logLevel] == Filter.Discard)
            {
                return;
            }

            _baseLogger.Write(logLevel, message, callsite);

        }

        public void Write(LogLevel logLevel, string message, string callsite)
        {
            write(logLevel, message, callsite);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the base logger only if it is disposable, and ignores its exceptions. No state
        /// is kept, so a second call forwards again.
        /// </summary>
        public void Dispose()
        {
            if (_baseLogger != null)
            {
                if (_baseLogger is IDisposable)
                {
                    try { (_baseLogger as IDisposable).Dispose(); }
                    catch { }
                }
            }
        }
        #endregion
    }
}
