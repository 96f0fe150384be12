/*
 * Base for loggers: turns each public Write and WriteFormatted call into one LogEventArgs and
 * hands it to the subclass's LogEvent. WriteEntry is the common funnel. It adds the UTC time and
 * the thread id and name, raises OnNewLogEntry when a handler is attached, and skips LogEvent when
 * a handler marks the entry handled. The callsite comes from the caller or, when
 * GetCallsiteFromStack is set, from a walk of the stack; otherwise it is "?".
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace daldelor.Logging 
{
    public abstract class Logger : ILogger
    {
        private bool getCallsiteFromStack;

        /// <summary>
        /// When true, every write without an explicit callsite builds a StackTrace with file info
        /// to find the caller.
        /// </summary>
        public bool GetCallsiteFromStack {
            get { return getCallsiteFromStack; }
            set { getCallsiteFromStack = value; }
        }

        #region ILogger members

        [Obsolete("Use FilteredLogger instead")]
        public event EventHandler<LogEventArgs> OnNewLogEntry;

        public abstract void Flush();

        public abstract String CycleLogFiles();

        public abstract String FormatLogLine(LogEventArgs logEventArgs);

        protected abstract void LogEvent(LogEventArgs logEventArgs);

        public void Write(LogLevel logLevel, String message)
        {
            WriteEntry(logLevel, message, GetCallsite());
        }

        /// <summary>
        /// Scans frames from the outermost (highest index) inward and overwrites caller for each
        /// frame whose method is not one of the four logging names, so the innermost such frame
        /// wins. Example: frames [0 GetCallsite, 1 Write, 2 DoWork, 3 Main] set caller to Main,
        /// then to DoWork, and skip 1 and 0, giving "Type.DoWork[Line n]". Any caller method that
        /// is itself named Write is skipped too.
        /// </summary>
        private string GetCallsite()
        {
            string caller = "?";
            if (getCallsiteFromStack)
            {
                StackTrace stackTrace = new StackTrace(skipFrames: 0, fNeedFileInfo: true);

                if (stackTrace.FrameCount > 0)
                {
                    int i = stackTrace.FrameCount;
                    while (i-- > 0)
                    {
                        var stackFrame = stackTrace.GetFrame(i);
                        var name = stackFrame.GetMethod().Name;
                        if (!(name.Equals("GetCallsite") || name.Equals("Write") || name.Equals ( "WriteEntry") || name.Equals("WriteFormatted")))
                        {
                            caller = string.Format("{0}.{1}[Line {2}]",
                            stackTrace.GetFrame(i).GetMethod().ReflectedType.FullName,
                            stackTrace.GetFrame(i).GetMethod().Name,
                            stackTrace.GetFrame(i).GetFileLineNumber());
                        }
                    }
                }
            }
            else
            {
                caller = "?";
            }
            return caller;
               
        }

        public void WriteFormatted(LogLevel logLevel, String format, params Object[] args)
        {
            // Formatting happens before the level check, so a bad format string throws
            // FormatException before anything is logged.
            String logText = String.Format(format, args);

            // An out-of-range level is reported as an extra Error entry with its numeric value,
            // then clamped to MaxCoding so the original message is still written.
            if (logLevel > LogLevel.MaxCoding)
            {
                WriteEntry(LogLevel.Error, String.Format("Invalid LogLevel used, value: {0}", (byte)logLevel), GetCallsite());
                logLevel = LogLevel.MaxCoding;
            }

            WriteEntry(logLevel, logText, GetCallsite());
        }

        public void Write(LogLevel logLevel, String format, params Object[] args)
        {
            //behebt Issue-25
            if ((args != null) && (args.Length == 1) && (args[0] is String))
            {
                // A single string argument is taken as the callsite, not as a format value:
                // Write(level, "x {0}", "y") logs the unformatted text "x {0}" with callsite "y".
                WriteEntry(logLevel, format, args[0] as String);
            }
            else
            {
                WriteFormatted(logLevel, format, args);
            }
        }

        public void Write(LogLevel logLevel, String message, String callsite)
        {
            WriteEntry(logLevel, message, callsite);
        }
        #endregion

        internal void WriteEntry(LogLevel logLevel, String logText, String callsite)
        {
            // 
            // do this regardless of whether the caller is interested
            // in these values, since the event handler possibly is
            //

            String threadName = Thread.CurrentThread.Name;
            var threadId = Thread.CurrentThread.ManagedThreadId;

            // An unnamed thread is labelled with its managed id as eight hex digits; for example,
            // id 10 gives "0000000A".
            if (String.IsNullOrEmpty(threadName))
                threadName = threadId.ToString("X8");

            // 
            // create the event args
            // 

            LogEventArgs logEventArgs = new LogEventArgs(logLevel, logText, DateTime.UtcNow, callsite, threadId, threadName);

            // 
            // notify the caller if it's interested
            // 

            if (OnNewLogEntry != null)
            {
                try
                {
                    // Raised with a null sender; a handler may set Handled to keep the entry from
                    // reaching LogEvent.
                    OnNewLogEntry(null, logEventArgs);
                }
                catch (Exception ex)
                {
                    // A throwing handler is reported straight to LogEvent as an Error entry with
                    // ".Write()" added to the callsite, so the event is not raised again for it.
                    // The original entry is still logged below unless Handled was set.
                    LogEvent(new LogEventArgs(LogLevel.Error,
                                              String.Format("OnNewLogEntry threw the following Exception: {0}. EventArgs: {1}", ex, FormatLogLine(logEventArgs)),
                                              DateTime.UtcNow,
                                              callsite + ".Write()",
                                              threadId,
                                              threadName));
                }
            }

            if (!logEventArgs.Handled)
            {
                LogEvent(logEventArgs);
            }

        }

        public static string GetFullStackTrace()
        {
            // Lists every frame, this method's own included, one per line as Type.Method[Line n]
            // ending in "\n".
            StackTrace stackTrace = new StackTrace(skipFrames: 0, fNeedFileInfo: true);
            StringBuilder sb = new StringBuilder();

            foreach (StackFrame stackFrame in stackTrace.GetFrames())
            {
                sb.AppendFormat("{0}.{1}[Line {2}]\n", stackFrame.GetMethod().ReflectedType.FullName, stackFrame.GetMethod().Name, stackFrame.GetFileLineNumber());
            }

            return sb.ToString();
        }
    }
}
