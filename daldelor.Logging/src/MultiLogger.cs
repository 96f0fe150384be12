/*
 * Fans each log call out to a base logger first and then to every attached logger in the order
 * they were attached. An error thrown by an attached logger is written to the base logger as an
 * Error entry that holds only the exception message, and the loop goes on. Errors from the base
 * logger reach the caller. Flush reaches all loggers, while CycleLogFiles reaches only the base
 * logger.
 */
using System;
using System.Collections.Generic;

namespace daldelor.Logging 
{
    public class MultiLogger : ILogger
    {
        #region fields

        private ILogger _baseLogger;
        private List<ILogger> _loggers;

        #endregion

        #region Konstruktoren und Destruktoren

        public MultiLogger(ILogger baseLogger)
        {
            if (baseLogger == null)
            {
                throw new ArgumentNullException("baseLogger");
            }

            _baseLogger = baseLogger;
            _loggers = new List<ILogger>();
        }

        #endregion

        #region ILogger members

        public void Attach(ILogger logger)
        {
            // Null and an already-attached logger are ignored, so each attached logger gets each
            // entry once. The base logger is not in this list; attaching it as well would make it
            // write each entry twice.
            if ((logger != null) && !this._loggers.Contains(logger))
            {
                _loggers.Add(logger);
            }
        }

        public Boolean Detach(ILogger logger)
        {
            // Returns false for null or for a logger that was not attached.
            return (logger != null) && _loggers.Remove(logger);
        }

        public void Write(LogLevel logLevel, String message)
        {
            _baseLogger.Write(logLevel, message);

            foreach (ILogger logger in _loggers)
            {
                try
                {
                    logger.Write(logLevel, message);
                }
                catch (Exception ex)
                {
                    _baseLogger.Write(LogLevel.Error, ex.Message);
                }
            }
        }

        public void Write(LogLevel logLevel, String format, params Object[] args)
        {
            // Calling this overload always throws, unlike the other write overloads.
            throw new Exception("The method or operation is not implemented.");
        }

        public void WriteFormatted(LogLevel logLevel, String format, params Object[] args)
        {
            _baseLogger.WriteFormatted(logLevel, format, args);

            foreach (ILogger logger in _loggers)
            {
                try
                {
                    logger.WriteFormatted(logLevel, format, args);
                }
                catch (Exception ex)
                {
                    _baseLogger.Write(LogLevel.Error, ex.Message);
                }
            }
        }

        public void Write(LogLevel logLevel, String message, String callsite)
        {
            _baseLogger.Write(logLevel, message, callsite);

            foreach (ILogger logger in _loggers)
            {
                try
                {
                    logger.Write(logLevel, message, callsite);
                }
                catch (Exception ex)
                {
                    _baseLogger.Write(LogLevel.Error, ex.Message);
                }
            }
        }

        public void Flush()
        {
            _baseLogger.Flush();

            foreach (ILogger logger in _loggers)
            {
                // There is no try here, so one failing Flush stops the remaining ones and the
                // error reaches the caller.
                logger.Flush();
            }
        }

        public String CycleLogFiles()
        {
            return _baseLogger.CycleLogFiles();
        }

        #endregion
    }
}
