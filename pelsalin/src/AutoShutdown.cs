using System;
using System.Threading;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Starts Unload at the device's shutdown time (registered by App): after Start() a timer
    /// checks every 10 s whether the next ShuttdownTime of day of the stored config is reached and
    /// then starts Unload once on the main thread.
    /// </summary>
    public class AutoShutdown
    {
        private readonly object _guard = new object();
        private Timer _timer;
        private DateTime? _due;

        /// <summary>
        /// Takes the shutdown time of the stored config: its next time of day from now on; none
        /// when the device has no ShuttdownTime.
        /// </summary>
        public void Start()
        {
            var time = DependencyService.Resolve<DataService>().LoadConfig()?.Device?.ShuttdownTime;
            lock (_guard)
            {
                _due = null;
                if (time != null)
                {
                    var now = DateTime.Now;
                    var due = now.Date + time.Value.TimeOfDay;
                    _due = due > now ? due : due.AddDays(1);
                }
                if (_timer == null)
                    _timer = new Timer(state => check(), null, TimeSpan.Zero, TimeSpan.FromSeconds(10));
            }
        }

        private void check()
        {
            lock (_guard)
            {
                if (_due == null || DateTime.Now < _due)
                    return;
                _due = null;
            }
            Log.OnLog(daldelor.Logging.LogLevel.Information, "Shutdown time reached", "AutoShutdown.check()");
            Device.BeginInvokeOnMainThread(() => new Unload());
        }
    }
}
