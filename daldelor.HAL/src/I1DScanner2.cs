using System;
using System.Collections.Generic;

namespace daldelor.HAL
{
    /// <summary>
    /// implement here 1DScanner support
    /// </summary>
    public interface I1DScanner2 : IBaseHardwareDescription, IDisposable
    {
        /// <summary>
        /// there was an error while scanning
        /// </summary>
        event ScannerMessage ScanError;
        /// <summary>
        /// incoming rawdata
        /// </summary>
        event ScannerMessage ScanData;
        /// <summary>
        /// a new barcode was scanned
        /// </summary>
        event BarcodeMessage ScanBarcode;

        /// <summary>
        /// get/set the timeout for a scan
        /// </summary>
        int Timeout { get; set; }

        /// <summary>
        /// map the wide angle opportunity onto the scanner ... if possible
        /// <remarks>set to false with some hardware only</remarks>
        /// </summary>
        bool WideAngle { get; set; }

        /// <summary>
        /// Is scanner ready to use
        /// </summary>
        bool Initialized { get; }

        /// <summary>
        /// initialize logger and all neccessary stuff
        /// </summary>
        /// <param name="logger">the logger to use</param>
        /// <returns>true if successfull</returns>
        bool Init(daldelor.Logging.ILogger logger);

        /// <summary>
        /// deinitialize logger and all neccessary stuff
        /// </summary>
        /// <returns>returns true if successfull</returns>
        bool Deinit();

        /// <summary>
        /// trigger a barcode scanner
        /// <remarks>Returns the scanner result in later fired events!</remarks>
        /// </summary>
        /// <returns>Returns true if the trigger request to the scanner worked in the first place</returns>
        bool Trigger();

        /// <summary>
        /// Set the barcodetypes to decode, if supported by the hardware
        /// </summary>
        /// <param name="types"></param>
        void SetDecodingTypes(List<BARCODETYPE> types);
    }// eoin
}
