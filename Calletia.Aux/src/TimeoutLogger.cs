/*
 * Measures the time from construction to Dispose and writes a debug log entry when it exceeds the
 * given limit in milliseconds. It is meant to wrap the timed code in a using block.
 */
using System;
using System.Diagnostics;
using daldelor.Logging;

namespace Calletia.Aux
{
    public class TimeoutLogger: IDisposable
    {
        private ILogger _logger;
        private int _timeout;
        private string _source;
        private Stopwatch _stopWatch;

        public TimeoutLogger(ILogger logger, string source, int timeout)
        {
            this._logger = logger;
            this._timeout = timeout;
            this._source = source;

            this._stopWatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            this._stopWatch.Stop();

            long ms = this._stopWatch.ElapsedMilliseconds;

            // Only times strictly longer than the limit are logged; a time equal to the limit is
            // not.
            if (ms > this._timeout)
            {
				_logger.Write(LogLevel.Debug, string.Format("Performance requirement ({0} msec) missed: {1}", this._timeout, ms), this._source);
            }

            this._stopWatch = null;
            this._logger = null;
            this._source = null;
        }
    }
}
