/*
 * Bluetooth printer driver contract bound to a BluetoothDevice; Send returns bytes, Print returns
 * nothing.
 */
namespace daldelor.HAL
{
    public interface IBluetoothPrinter : IBaseHardwareDescription
    {
        daldelor.Logging.ILogger Logger { set; }
        BluetoothDevice Device { get; set; }
        bool Init();
        void Print(byte[] document);
        byte[] Send(byte[] data);
        void Deinit();
    }
}
