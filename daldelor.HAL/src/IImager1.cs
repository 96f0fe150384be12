using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// Scanner Message.
	/// </summary>
	public delegate void ScannerMessage(string msg);
	
	/// <summary>
	/// Manages the optical scanner of the device.
	/// </summary>
	public interface IImager1 : IBaseHardwareDescription
	{
		/// <summary>
		/// Event raised when barcode has been recognized.
		/// </summary>
		event BarcodeMessage ScanBarcode;
		/// <summary>
		/// Event raised upon error.
		/// </summary>
		event ScannerMessage ScanError;

		/// <summary>
		/// Initialize (setup laser etc.).
		/// </summary>
		bool Init(ILogger logger);
		/// <summary>
		/// Activate.
		/// </summary>
		bool Activate();
		/// <summary>
		/// Enables scan of first code the scanner detects. When send, the laser is switched on and will be switched off after a timeout.
		/// </summary>
		bool Trigger();
		/// <summary>
		/// Deactivate.
		/// </summary>
		bool Deactivate();
		/// <summary>
		/// De-initialize (free etc.).
		/// </summary>
		bool Deinit();
	}
}
