/*
 * Defines the exception type for scanner errors and Barcode, the value handed to BarcodeMessage
 * handlers; a Barcode gets its data only through constructors and exposes it read-only.
 */
using System;

namespace daldelor.HAL
{
    public class ScannerException : Exception
    {
        public ScannerException() : base() { }

        public ScannerException(string message) : base(message) { }
    }

    /// <summary>
    /// contains a barcode
    /// </summary>
    public class Barcode
    {
        private string barcode = string.Empty;
        private string chk = string.Empty;
        private string raw = string.Empty;
        private BARCODETYPE type;
        private string prefix = string.Empty;
        private string suffix = string.Empty;

        /// <summary>
        /// Private, so callers must supply at least the decoded text.
        /// </summary>
        private Barcode()
        {
            //use default ctor.
        }

        /// <summary>
        /// RawData stays empty and Type stays UNKNOWN, the enum's zero value.
        /// </summary>
        public Barcode(string barcode)
        {
            this.barcode = barcode;
        }

        public Barcode(string barcode, string raw, BARCODETYPE type)
        {
            this.barcode = barcode;
            this.raw = raw;
            this.type = type;
        }

        public string BarcodeData
        {
            get { return barcode; }
        }

        public string RawData
        {
            get { return raw; }
        }

        public BARCODETYPE Type
        {
            get { return type; }
        }
    }
}
