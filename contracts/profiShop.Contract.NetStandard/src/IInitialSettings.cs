/*
 * InitialSettingsPage's bindings: server, device and accounting partner, which can be typed or
 * scanned, plus read-only API credentials.
 */
namespace pelsalin
{
    /// <summary>
    /// InitialSettingsPage
    /// </summary>
    public interface IInitialSettings : IBaseController
    {
        string ServerUri { get; set; }
        string DeviceId { get; set; }
        string AccountingPartnerId { get; set; }
        string ApiKey { get; }
        string ApiSecret { get; }
        IUiCommand ExitUiCmd { get; }
        IUiCommand ScanUiCmd { get; }
        IUiCommand EnterUiCmd { get; }
    }
}
