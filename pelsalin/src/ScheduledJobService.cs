using System;
using System.Threading;
using Calletia.Aux;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// The work of the sync job the system starts while the app is closed: download the config
    /// and upload the queued results, stopping when Cancel is called.
    /// </summary>
    public class ScheduledJobService
    {
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private readonly string _appDataDirectory;

        /// <summary>
        /// appDataDirectory: the app's files folder (its data is in "data" there).
        /// </summary>
        public ScheduledJobService(string appDataDirectory)
        {
            _appDataDirectory = appDataDirectory;
        }

        /// <summary>
        /// True when the config was downloaded and no results are left queued.
        /// </summary>
        public bool ISsuccessfullyCompleted { get; private set; }

        /// <summary>
        /// Registers the services App would (the app is not running), downloads the config (which
        /// sets the next wake alarm) and uploads the queued results; a failure or Cancel is logged
        /// and leaves ISsuccessfullyCompleted false.
        /// </summary>
        public void Run()
        {
            try
            {
                DependencyService.RegisterSingleton(new EventBroker(true) { Logger = DependencyService.Resolve<daldelor.Logging.ILogger>() });
                DependencyService.RegisterSingleton(new HttpClientFactory());
                DependencyService.RegisterSingleton(new DataService(_appDataDirectory));
                DependencyService.RegisterSingleton(new SendResultDataToServer());

                Config.DownloadConfig().Wait(_cancellation.Token);
                DependencyService.Resolve<SendResultDataToServer>().Send().Wait(_cancellation.Token);
                ISsuccessfullyCompleted = DependencyService.Resolve<DataService>().LoadResults().Count == 0;
            }
            catch (Exception ex)
            {
                Log.OnLog(daldelor.Logging.LogLevel.Warning, ex, "ScheduledJobService.Run()");
            }
        }

        public void Cancel()
        {
            _cancellation.Cancel();
        }
    }
}
