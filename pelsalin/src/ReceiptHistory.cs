/*
 * Shows the stored receipts and prints the one selected on the page, using the route handled by
 * PrintView.
 */
using System;
using System.Collections;

namespace pelsalin
{
    /// <summary>
    /// Controller of ReceiptHistoryPage: the stored receipts, newest first; prints the current
    /// one; Close goes back (onClose).
    /// </summary>
    public class ReceiptHistory : PrintView, IReceiptHistory
    {
        private object _currentReceipt;

        public ReceiptHistory(Action onClose)
        {
            Title = Properties.Resources.titel_ReceiptHistory;
            Receipts = Xamarin.Forms.DependencyService.Resolve<DataService>().LoadReceipts();
            // Starts on the first stored receipt. An empty list gives null, and printing then does
            // nothing.
            _currentReceipt = Receipts.Count > 0 ? Receipts[0] : null;
            PrintUiCmd = new UiCmd(Properties.Resources.btn_Print, () =>
            {
                // CurrentReceipt is an object bound to the page, so the pattern match skips null
                // or any other type.
                if (CurrentReceipt is StoredReceipt receipt)
                    print(receipt.Printout);
            });
            CloseUiCmd = new UiCmd(Properties.Resources.btn_Close, onClose);
            Helper.ShowPage(new ReceiptHistoryPage(this));
        }

        public IList Receipts { get; }

        public object CurrentReceipt
        {
            get => _currentReceipt;
            set => setProperty(ref _currentReceipt, value);
        }

        public IUiCommand PrintUiCmd { get; }

        public IUiCommand CloseUiCmd { get; }
    }
}
