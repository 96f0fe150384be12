using System;
using System.Collections.Generic;

namespace daldelor.HAL
{
    /// <summary>
    /// implement here 1D Scanner support
    /// </summary>
    [Obsolete("Use interface 1DScanner2 instead.")]
    public interface I1DScanner1 : IBaseHardwareDescription, IDisposable
    {
        /// <summary>
        /// scanner is broken or cannot be initialized
        /// </summary>
        [Obsolete("Actually never fired even in 1DScanner1-Implementations. Check the return values for errorhandling.")]
        event ScannerMessage Error;
        /// <summary>
        /// scanner is activated
        /// </summary>
        [Obsolete("Actually never fired even in 1DScanner1-Implementations.")]
        event ScannerMessage Activated;
        /// <summary>
        /// scanner is deactivated
        /// </summary>
        [Obsolete("Actually never fired even in 1DScanner1-Implementations.")]
        event ScannerMessage Deactivated;
        /// <summary>
        /// scanner is dettached
        /// </summary>
        [Obsolete("Actually never fired even in 1DScanner1-Implementations.")]
        event ScannerMessage Removed;
        /// <summary>
        /// scanner is found
        /// </summary>
        [Obsolete("Actually never fired even in 1DScanner1-Implementations.")]
        event ScannerMessage Inserted;

        /// <summary>
        /// there was an error while scanning
        /// </summary>
        event ScannerMessage ScanError;
        /// <summary>
        /// incoming data
        /// </summary>
        event ScannerMessage ScanData;
        // incoming barcode from barcodescanner
        /// <summary>
        /// a new barcode was scanned
        /// </summary>
        event BarcodeMessage ScanBarcode;
        /// <summary>
        /// use to inform about logging data.
        /// </summary>
        [Obsolete("Actually never fired even in 1DScanner1-Implementations. Use the logger for logging purposes.")]
        event ScannerMessage Message;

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
        /// activate the scanner - create all stuff, open port and go.
        /// <remarks>Actually doing nothing even in 1DScanner1-Implementations</remarks>
        /// </summary>
        /// <returns>result</returns>
        [Obsolete("Actually doing nothing even in 1DScanner1-Implementations.")]
        bool Activate();

        /// <summary>
        /// deactivate the scanner - stop the scanner and all stuff
        /// <remarks>Actually doing nothing even in 1DScanner1-Implementations</remarks>
        /// </summary>
        /// <returns>result</returns>
        [Obsolete("Actually doing nothing even in 1DScanner1-Implementations.")]
        bool Deactivate();

        /// <summary>
        /// trigger a barcode scanner
        /// </summary>
        void Trigger();

        /// <summary>
        /// prepare the scanner for the next scan
        /// <remarks>Actually doing nothing even in 1DScanner1-Implementations</remarks>
        /// </summary>
        [Obsolete("Actually doing nothing even in 1DScanner1-Implementations.")]
        void PrepareStandby();

        /// <summary>
        /// is scanner ready to use
        /// </summary>
        /// <returns>true if scanner can be used</returns>
        bool IsReady();

        /// <summary>
        /// reads all available status events and fires the corresponding event
        /// <remarks>Actually doing nothing even in 1DScanner1-Implementations</remarks>
        /// </summary>
        [Obsolete("Actually doing nothing even in 1DScanner1-Implementations.")]
        void GetStatusEvents();

        /// <summary>
        /// Set the barcodetypes to decode, if supported by the hardware
        /// </summary>
        /// <param name="types"></param>
        void SetDecodingTypes(List<BARCODETYPE> types);

    } //eod
}
