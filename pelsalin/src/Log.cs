using System;
using daldelor.Logging;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Writes to the ILogger registered in the DependencyService; nothing is written before one is
    /// registered.
    /// </summary>
    public static class Log
    {
        public static void OnLog(LogLevel logLevel, string message, string callsite)
        {
            DependencyService.Resolve<ILogger>()?.Write(logLevel, message, callsite);
        }

        public static void OnLog(LogLevel logLevel, Exception exception, string callsite)
        {
            OnLog(logLevel, exception.ToString(), callsite);
        }
    }
}
