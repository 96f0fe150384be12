using System;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using daldelor.HAL;
using Soldevo.RestServer.Contract.Shop;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Controller of ConfigPage: downloads the device's config, then Login.
    /// </summary>
    public class Config : BaseView, IConfig
    {
        public Config()
        {
            Title = Properties.Resources.titel_DownloadConfig;
            ExitUiCmd = new UiCmd(Properties.Resources.btn_Exit, () => new Unload());
            DownloadUiCmd = new UiCmd(Properties.Resources.btn_Download, download);
            SettingsUiCmd = new UiCmd(Properties.Resources.btn_Settings, () => new InitialSettings());
            Helper.ShowPage(new ConfigPage(this));
        }

        public IUiCommand ExitUiCmd { get; }

        public IUiCommand DownloadUiCmd { get; }

        public IUiCommand SettingsUiCmd { get; }

        /// <summary>
        /// Downloads the config, stores it in place of the old one, sets the wake alarm to the
        /// next of its WakeTimes (their time of day) and lets SoftwareUpdate fetch a newer package
        /// (the sync job, without the app, has none).
        /// </summary>
        public static async Task DownloadConfig()
        {
            ProfiShopConfigDto config;
            using (var client = DependencyService.Resolve<HttpClientFactory>().GetClient())
                config = await client.GetFromJsonAsync<ProfiShopConfigDto>("api/shop/config");
            DependencyService.Resolve<DataService>().SaveConfig(config);

            var alarm = DependencyService.Resolve<IAutoWakeupAlarm_2>();
            if (alarm != null && config.WakeTimes?.Count > 0)
            {
                var now = DateTime.Now;
                alarm.Init(DependencyService.Resolve<daldelor.Logging.ILogger>());
                alarm.SetAlarm(config.WakeTimes.Select(w => now.Date + w.Timestamp.TimeOfDay).Select(t => t > now ? t : t.AddDays(1)).Min());
            }

            var update = DependencyService.Resolve<SoftwareUpdate>();
            if (update != null)
                await update.Download();
        }

        private async void download()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            Message = null;
            try
            {
                await DownloadConfig();
            }
            catch (Exception ex)
            {
                Log.OnLog(daldelor.Logging.LogLevel.Warning, ex, "Config.download()");
                Message = string.Format(Properties.Resources.txt_DownloadFailed, ex.Message);
                return;
            }
            finally
            {
                IsBusy = false;
            }
            new Login();
        }
    }
}
