namespace pelsalin
{
    /// <summary>
    /// Controller of UnloadPage: ends the app.
    /// </summary>
    public class Unload : BaseView, IUnload
    {
        public Unload()
        {
            Title = Properties.Resources.titel_Unload;
            Message = Properties.Resources.txt_Unload;
            Helper.ShowPage(new UnloadPage(this));
            Platform.CloseApplication();
        }
    }
}
