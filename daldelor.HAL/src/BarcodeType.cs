namespace daldelor.HAL
{
    /// <summary>
    /// all available barcodetypes supported 
    /// </summary>
    public enum BARCODETYPE
    {
        /// <summary>
        /// not defined
        /// </summary>
        UNKNOWN = 0,
        /// <summary>
        /// the upca type
        /// </summary>
        UPC_A,
        /// <summary>
        /// the upce0 type
        /// </summary>
        UPC_E0,
        /// <summary>
        /// the upce1 type
        /// </summary>
        UPC_E1,
        /// <summary>
        /// the ean8 type
        /// </summary>
        EAN_8,
        /// <summary>
        /// this ean13 type
        /// </summary>
        EAN_13,
        /// <summary>
        /// the code39 type
        /// </summary>
        CODE_39,
        /// <summary>
        /// the codebar type
        /// </summary>
        CODABAR,
        /// <summary>
        /// the code128 type
        /// </summary>
        CODE_128,
        /// <summary>
        /// the code93 type
        /// </summary>
        CODE_93,
        /// <summary>
        /// the i2of5 type
        /// </summary>
        INTERLEAVED_2OF5,
        /// <summary>
        /// the d2of5 type
        /// </summary>
        DISCRETE_2OF5,
        /// <summary>
        /// the iata2of5 type
        /// </summary>
        IATA_2OF5,
        /// <summary>
        /// the msiplessey type
        /// </summary>
        MSI_PLESSEY,
        /// <summary>
        /// the ucc_ean128 type
        /// </summary>
        UCC_EAN128,
        /// <summary>
        /// the booklandean type
        /// </summary>
        BOOKLAND_EAN,
        /// <summary>
        /// the triopcode39 type
        /// </summary>
        TRIOPTIC_CODE39,
        /// <summary>
        /// the couponcode type
        /// </summary>
        COUPON_CODE,
        /// <summary>
        /// the qr type
        /// </summary>
        QR_CODE
    } // BARCODETYPES
}
