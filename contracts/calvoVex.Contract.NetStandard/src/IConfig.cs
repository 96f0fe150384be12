/*
 * ConfigPage's bindings on top of the base ones: leave the app, download the device's config, or
 * open the initial settings.
 */
namespace pelsalin
{
    /// <summary>
    /// ConfigPage
    /// </summary>
    public interface IConfig : IBaseController
    {
        IUiCommand ExitUiCmd { get; }
        IUiCommand DownloadUiCmd { get; }
        IUiCommand SettingsUiCmd { get; }
    }
}
