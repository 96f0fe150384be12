using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Controller of UnloadPage: ends the session, uploads the results and ends the app.
    /// </summary>
    public class Unload : BaseView, IUnload
    {
        public Unload()
        {
            Title = Properties.Resources.titel_Unload;
            Message = Properties.Resources.txt_Unload;
            Helper.ShowPage(new UnloadPage(this));
            close();
        }

        private async void close()
        {
            Login.Logout();
            await DependencyService.Resolve<SendResultDataToServer>().Send();
            Platform.CloseApplication();
        }
    }
}
