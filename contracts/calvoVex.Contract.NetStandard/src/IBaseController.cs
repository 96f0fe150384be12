namespace pelsalin
{
    /// <summary>
    /// What every page binds: title bar, beta banner, activity message and the NFC buttons.
    /// </summary>
    public interface IBaseController
    {
        string Title { get; }
        string CustomizedIconFile { get; }
        string CustomizedSplashFile { get; }
        bool IsOnline { get; }
        bool IsBeta { get; }
        string BetaWarning { get; }
        bool IsBusy { get; }
        string Message { get; }
        bool CanControlNfc { get; }
        IUiCommand NfcSettingsUiCmd { get; }
        IUiCommand StartReadingCardUiCmd { get; }
    }
}
