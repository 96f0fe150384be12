namespace pelsalin
{
    /// <summary>
    /// The device's print service.
    /// </summary>
    public interface IPrintService
    {
        bool IsConnected { get; }
        void Print(string escReceipt);
        void Print(byte[] pdfdata);
    }
}
