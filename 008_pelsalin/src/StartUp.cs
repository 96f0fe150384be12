namespace pelsalin
{
    /// <summary>
    /// Controller of StartUpPage, the first page after the splash.
    /// </summary>
    public class StartUp : BaseView, IStartUp
    {
        public StartUp()
        {
            Title = Properties.Resources.titel_StartUp;
            ExitUiCmd = new UiCmd(Properties.Resources.btn_Exit, () => new Unload());
            Helper.ShowPage(new StartUpPage(this));
        }

        public IUiCommand ExitUiCmd { get; }
    }
}
