/*
 * ReceiptHistoryPage's bindings: the stored receipts, the chosen one, and the same settings, print
 * and close buttons as ReceiptPage.
 */
using System.Collections;

namespace pelsalin
{
    /// <summary>
    /// ReceiptHistoryPage: Receipts' items show their PrintoutPreview.
    /// </summary>
    public interface IReceiptHistory : IPrintSettings
    {
        IList Receipts { get; }
        /// <summary>
        /// The receipt selected in the list, written back by the page's selection.
        /// </summary>
        object CurrentReceipt { get; set; }
        bool IsSettingsViewVisible { get; }
        IUiCommand PrintSettingsUiCmd { get; }
        IUiCommand PrintUiCmd { get; }
        IUiCommand CloseUiCmd { get; }
    }
}
