namespace daldelor.HAL
{
    /// <summary>
    /// handles a barcode
    /// </summary>
    /// <param name="barcode"></param>
    public delegate void BarcodeMessage(Barcode barcode);
}
