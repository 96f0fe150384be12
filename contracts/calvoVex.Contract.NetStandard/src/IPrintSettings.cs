/*
 * The printer choice shared by ReceiptPage and ReceiptHistoryPage: the device's print service or a
 * Bluetooth printer, each with a flag saying whether the device supports it.
 */
using System.Collections.Generic;
using daldelor.HAL;

namespace pelsalin
{
    /// <summary>
    /// The PrintSettings view shown in ReceiptPage and ReceiptHistoryPage.
    /// </summary>
    public interface IPrintSettings : IBaseController
    {
        bool IsPrintServiceSupported { get; }
        bool IsPrintServiceChoosen { get; set; }
        bool IsBluetoothSupported { get; }
        bool IsBluetoothChoosen { get; set; }
        /// <summary>
        /// The paired Bluetooth devices that SelectedBTDevice is picked from.
        /// </summary>
        IList<BluetoothDevice> BTDevices { get; }
        BluetoothDevice SelectedBTDevice { get; set; }
        IUiCommand RefreshBTUiCmd { get; }
    }
}
