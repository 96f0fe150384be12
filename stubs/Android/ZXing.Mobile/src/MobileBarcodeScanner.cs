// Stand-in for ZXing.Mobile's MobileBarcodeScanner and MobileBarcodeScanningOptions: the camera sees the codes the device is shown.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

        public bool PureBarcode { get; set; }
    }

    /// <summary>
    /// ScanContinuously opens the scanner; every QR code shown to the camera (Show) while it is
    /// open goes to the callback, until Cancel.
    /// </summary>
    public class MobileBarcodeScanner
    {
        private static MobileBarcodeScanner _open;
        private MobileBarcodeScanningOptions _options;
        private Action<Result> _scanHandler;

        public bool UseCustomOverlay { get; set; }
        public string TopText { get; set; }
        public string BottomText { get; set; }

        /// <summary>
        /// Stand-in only: whether a scanner is open.
        /// </summary>
        public static bool IsOpen
        {
            get { return _open != null; }
        }

        /// <summary>
        /// Stand-in only: a QR code with that text is held before the camera; false when no
        /// scanner is open or it does not look for QR codes.
        /// </summary>
        public static bool Show(string text)
        {
            MobileBarcodeScanner scanner = _open;
            if (scanner == null || scanner._options.PossibleFormats.Count > 0 && !scanner._options.PossibleFormats.Contains(BarcodeFormat.QR_CODE))
                return false;
            scanner._scanHandler(new Result(text, Encoding.UTF8.GetBytes(text), null, BarcodeFormat.QR_CODE));
            return true;
        }

        public void ScanContinuously(Context context, MobileBarcodeScanningOptions options, Action<Result> scanHandler)
        {
            _options = options;
            _scanHandler = scanHandler;
            _open = this;
        }

        public void Cancel()
        {
            if (_open == this)
                _open = null;
        }
    }
}
