using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Calletia.Aux;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Uploads the queued result data (registered by App): on Send() and whenever the
    /// OnlineStatusMonitor turns online. What the server does not take stays queued.
    /// </summary>
    public class SendResultDataToServer
    {
        private readonly SemaphoreSlim _sending = new SemaphoreSlim(1, 1);
        // The EventBroker holds its handlers weakly: this field keeps the handler.
        private readonly EventHandler<GenericEventArg<OnlineStatusMonitor>> _onlineChanged;

        public SendResultDataToServer()
        {
            _onlineChanged = (sender, e) =>
            {
                if (e.Value.IsOnline)
                    _ = Send();
            };
            DependencyService.Resolve<EventBroker>().Subscribe(_onlineChanged);
        }

        /// <summary>
        /// Posts the queued results in EditedAt order and removes those the server answers as
        /// taken; a failure is logged and keeps them. One upload at a time.
        /// </summary>
        public async Task Send()
        {
            await _sending.WaitAsync();
            try
            {
                var data = DependencyService.Resolve<DataService>();
                var results = data.LoadResults();
                if (results.Count == 0)
                    return;

                using (var client = DependencyService.Resolve<HttpClientFactory>().GetClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(30);
                    using (var response = await client.PostAsJsonAsync("api/shop/results", results))
                    {
                        response.EnsureSuccessStatusCode();
                        data.RemoveResults(await response.Content.ReadFromJsonAsync<List<long>>());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.OnLog(daldelor.Logging.LogLevel.Warning, ex.Message, "SendResultDataToServer.Send()");
            }
            finally
            {
                _sending.Release();
            }
        }
    }
}
