using System.Collections.Generic;

namespace daldelor.HAL
{
    /// <summary>
    /// SearchPairedPrinters fills PairedPrinters, so read the list only after the search returns
    /// true.
    /// </summary>
    public interface IBluetoothRadio : IBaseHardwareDescription
    {
        /// <summary>
        /// logger 
        /// </summary>
        daldelor.Logging.ILogger Logger { set; }

        /// <summary>
        /// search all paired printers.
        /// <remarks>blocking call - 2 seconds at least!</remarks>
        /// </summary>
        /// <returns>true if success otherwise false.</returns>
        bool SearchPairedPrinters();

        /// <summary>
        /// gets all paired printers
        /// </summary>
        List<BluetoothDevice> PairedPrinters { get; }
    }
}
