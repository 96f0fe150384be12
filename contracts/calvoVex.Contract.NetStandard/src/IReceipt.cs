/*
 * ReceiptPage's bindings: the receipt text, a button that opens the print settings, and print and
 * close buttons.
 */
namespace pelsalin
{
    /// <summary>
    /// ReceiptPage
    /// </summary>
    public interface IReceipt : IPrintSettings
    {
        string ReceiptToShow { get; }
        bool IsSettingsViewVisible { get; }
        IUiCommand PrintSettingsUiCmd { get; }
        IUiCommand PrintUiCmd { get; }
        IUiCommand CloseUiCmd { get; }
    }
}
