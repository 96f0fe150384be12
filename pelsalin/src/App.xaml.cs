/*
 * Sets up the app: the constructor registers one shared instance of each service with the
 * dependency service, and start-up logs, initialises the GUI helper and asks for permissions. If
 * any permission is refused, a dialog leads to the system settings and the app closes; otherwise
 * pending packages are installed, or normal start-up begins. IsASmallDevice classes the main
 * display by its size.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace pelsalin
{
    public partial class App : Application
    {
        private const int smallWightResolution = 768;
        private const int smallHeightResolution = 1280;

        public App()
        {
            InitializeComponent();
            VersionTracking.Track();
            DependencyService.RegisterSingleton(new Calletia.Aux.EventBroker(true) { Logger = DependencyService.Resolve<daldelor.Logging.ILogger>() });
            DependencyService.RegisterSingleton(new HttpClientFactory());
            DependencyService.RegisterSingleton(new DataService());
            DependencyService.RegisterSingleton(new AutoShutdown());
            DependencyService.RegisterSingleton(new SendResultDataToServer());
            DependencyService.RegisterSingleton(new OnlineStatusMonitor());
            DependencyService.RegisterSingleton<BaseView.IHelper>(new GUIHelper());
            DependencyService.RegisterSingleton(new PaycardService());
            DependencyService.RegisterSingleton(new SoftwareUpdate());
            DependencyService.RegisterSingleton(new EditedAtGenerator());
        }

        /// <summary>
        /// Runs after the constructor, so every service registered there can be resolved here.
        /// </summary>
        protected override void OnStart()
        {
            Log.OnLog(daldelor.Logging.LogLevel.Information, "Application", nameof(OnStart) + "()");

            // Init runs before the permission request, whose refused branch shows a dialog through
            // this same helper.
            DependencyService.Resolve<BaseView.IHelper>().Init();

            var helper = DependencyService.Resolve<IPlatformHelper>();
            helper.RequestedPermissions(refusedPermissions => 
            {
                // A non-empty list means some permission was refused; null or empty lets startup go
                // on.
                if (refusedPermissions != null && refusedPermissions.Count > 0)
                {
                    DependencyService.Resolve<BaseView.IHelper>().ShowDialog("Anwendung wird beendet", "Bitte stimmen sie den benötigten Berechtigungen zu, um die App verwenden zu können.", null, pelsalin.Properties.Resources.btn_OK, (bool result) =>
                    {
                        // The settings page opens first so the user can grant the permissions
                        // there before the app closes.
                        AppInfo.ShowSettingsUI();
                        helper.CloseApplication();
                    });
                }
                else
                {
                    // Start-up only begins when all permissions were granted and no package is
                    // waiting to be installed.
                    if (helper.UninstalledPackagesExist())
                    {
                        helper.InstallPackage();
                    }                    
                    else
                    {
                        new pelsalin.StartUp();
                    }
                }    
            });
        }

        public bool IsASmallDevice()
        {
            var info = DeviceDisplay.MainDisplayInfo;
            // Both limits must hold: 720×1280 is small, 800×1280 is not, and landscape 1280×720 is
            // not either, since its width is over 768.
            return (info.Width <= smallWightResolution && info.Height <= smallHeightResolution);
        }
    }
}
