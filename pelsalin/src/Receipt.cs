namespace pelsalin
{
    /// <summary>
    /// Controller of ReceiptPage: shows the receipt of the debit just made, prints it; Close goes
    /// to a new Debit.
    /// </summary>
    public class Receipt : PrintView, IReceipt
    {
        public Receipt(StoredReceipt receipt)
        {
            Title = Properties.Resources.titel_Receipt;
            ReceiptToShow = receipt.PrintoutPreview;
            PrintUiCmd = new UiCmd(Properties.Resources.btn_Print, () => print(receipt.Printout));
            CloseUiCmd = new UiCmd(Properties.Resources.btn_Close, () => new Debit());
            Helper.ShowPage(new ReceiptPage(this));
        }

        public string ReceiptToShow { get; }

        public IUiCommand PrintUiCmd { get; }

        public IUiCommand CloseUiCmd { get; }
    }
}
