using System;
using System.Text;
using System.Threading;
using System.Globalization;
namespace daldelor.Logging
{
    /// <summary>
    /// Event Arguments for log output.
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        /// <summary>
        /// Loglevel of the event.
        /// </summary>
        public LogLevel LogLevel { get; private set; }
        /// <summary>
        /// Log text.
        /// </summary>
        public string Text { get; private set; }
        /// <summary>
        /// DateTime of the event
        /// </summary>
        public DateTime DateTime { get; private set; }
        /// <summary>
        /// Callsite if specified
        /// </summary>
        public string CallSite { get; private set; }
        /// <summary>
        /// ID of the thread the logging was called from.
        /// </summary>
        public Int32 ThreadID { get; private set; }
        /// <summary>
        /// Name of the thread the logging was called from, if set.
        /// </summary>
        public string ThreadName { get; private set; }
        /// <summary>
        /// Bool if event is handeled or should be logged. May be used to filter some logs.
        /// </summary>
        public bool Handled { get; private set; }

        /// <summary>Ctor</summary>
        /// <param name="logLevel">LogLevel</param>
        /// <param name="text">Log text</param>
        /// <param name="callSite">Type of the class from where logging is called</param>
        public LogEventArgs(LogLevel logLevel, string text, string callSite)
        {
            this.LogLevel = logLevel;
            this.Text = text;
            // The time is taken when the event is built, not when it is written, so it stays the
            // same however late a logger outputs it.
            this.DateTime = DateTime.Now;
            this.CallSite = callSite;
            // The thread is read on the calling thread, so the event has to be built where logging
            // is called.
            this.ThreadID = Thread.CurrentThread.ManagedThreadId;
            this.ThreadName = Thread.CurrentThread.Name;
        }
        /// <summary>Ctor.</summary>
        /// <param name="logLevel">--</param>
        /// <param name="text">Text to log</param>
        /// <param name="dateTime">DateTimeObject</param>
        /// <param name="callSite">CallSite</param>
        /// <param name="threadID">Thread Id</param>
        /// <param name="threadName">Thread name</param>
        public LogEventArgs(LogLevel logLevel, string text, DateTime dateTime, string callSite, Int32 threadID, string threadName)
        {
            this.LogLevel = logLevel;
            this.Text = text;
            // This constructor takes the time and thread as given, so a recorded event can be
            // rebuilt unchanged.
            this.DateTime = dateTime;
            this.CallSite = callSite;
            this.ThreadID = threadID;
            this.ThreadName = threadName;
        }
        /// <summary>
        /// ToString override.
        /// </summary>
        /// <returns>Full formatted string of all data.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The timestamp uses the current culture and local time, with no date separators or
            // milliseconds: 24 March 2025 at 14:05:09 gives "250324 140509 ".
            sb.Append(DateTime.ToString("yyMMdd HHmmss "));
            // The thread ID is lower-case hex padded to 8 digits, so ID 10 becomes "0000000a". A
            // null thread name gives empty quotes.
            sb.AppendFormat(CultureInfo.InvariantCulture, "[{0:x8}'{1}'] ", ThreadID, ThreadName);
            // Trace and Debug share "D", None falls in with Info as "N", and every level from
            // FatalError up shows as "F". A value outside the enum adds no letter.
            switch (LogLevel)
            {
                case LogLevel.Trace:
                case LogLevel.Debug:
                    sb.Append("D");
                    break;
                case LogLevel.Info:
                case LogLevel.None:
                    sb.Append("N");
                    break;
                case LogLevel.Warning:
                    sb.Append("W");
                    break;
                case LogLevel.Error:
                    sb.Append("E");
                    break;
                case LogLevel.FatalError:
                case LogLevel.UncaughtException:
                case LogLevel.UncaughtThreadException:
                    sb.Append("F");
                    break;
            }
            // The doubled braces are literal braces in the format, so the call site shows as
            // "{CallSite}" before the colon and the text.
            sb.AppendFormat(CultureInfo.InvariantCulture, " {{{0}}}: {1}", CallSite, Text);
            return sb.ToString();
        }
    }
}
