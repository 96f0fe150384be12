using System;
using System.Threading;
using Calletia.Aux;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Keeps the online state of the title bar (registered by App): every 10 s and on Check() it
    /// asks the stored server's ping; a change is raised on the EventBroker with the monitor as
    /// data.
    /// </summary>
    public class OnlineStatusMonitor
    {
        private readonly Timer _timer;

        public OnlineStatusMonitor()
        {
            _timer = new Timer(state => Check(), null, TimeSpan.Zero, TimeSpan.FromSeconds(10));
        }

        public bool IsOnline { get; private set; }

        public async void Check()
        {
            bool online = false;
            try
            {
                if (DependencyService.Resolve<DataService>().LoadSettings() != null)
                {
                    using (var client = DependencyService.Resolve<HttpClientFactory>().GetClient())
                    {
                        client.Timeout = TimeSpan.FromSeconds(5);
                        using (var response = await client.GetAsync("api/ping"))
                            online = response.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.OnLog(daldelor.Logging.LogLevel.Debug, ex.Message, "OnlineStatusMonitor.Check()");
            }

            if (online != IsOnline)
            {
                IsOnline = online;
                DependencyService.Resolve<EventBroker>().Raise(this, this);
            }
        }
    }
}
