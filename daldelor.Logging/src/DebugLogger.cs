/*
 * Sends log entries to an attached debugger through Debugger.Log and does nothing when no debugger
 * is attached. Every write overload ends in the three-argument Write. That method renders the
 * entry with LogEventArgs.ToString and passes the callsite as the debugger's category. Overloads
 * without a callsite pass "unknown callsite".
 */
using System.Diagnostics;
namespace daldelor.Logging
{
    public class DebugLogger : ILogger
    {
        public void Write(LogLevel logLevel, string message, string callsite)
        {
            if(Debugger.IsAttached)
            {
                Debugger.Log((int)logLevel, callsite, new LogEventArgs(logLevel, message, callsite).ToString() + "\n");
            }
        }

        public void Write(LogLevel logLevel, string format, params object[] args)
        {
            // The check comes before string.Format, so no formatting work is done while no
            // debugger is listening.
            if (Debugger.IsAttached)
            {
                Write(logLevel, string.Format(format, args), "unknown callsite");
            }
        }

        public void Write(LogLevel logLevel, string message)
        {
            Write(logLevel, message, "unknown callsite");
        }

        public void Flush()
        {
            
        }

        public void WriteFormatted(LogLevel logLevel, string format, params object[] args)
        {
            if (Debugger.IsAttached)
            {
                Write(logLevel, string.Format(format, args), "unknown callsite");
            }
        }

        public string CycleLogFiles()
        {
            return string.Empty;
        }
    }
}
