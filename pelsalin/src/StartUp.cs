using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Controller of StartUpPage, the first page after the splash: goes on to InitialSettings
    /// without stored settings, to Config without a downloaded config, else to Login.
    /// </summary>
    public class StartUp : BaseView, IStartUp
    {
        public StartUp()
        {
            Title = Properties.Resources.titel_StartUp;
            ExitUiCmd = new UiCmd(Properties.Resources.btn_Exit, () => new Unload());
            Helper.ShowPage(new StartUpPage(this));

            var data = DependencyService.Resolve<DataService>();
            if (data.LoadSettings() == null)
                new InitialSettings();
            else if (data.LoadConfig() == null)
                new Config();
            else
                new Login();
        }

        public IUiCommand ExitUiCmd { get; }
    }
}
