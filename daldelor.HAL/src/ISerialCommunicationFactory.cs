using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// Serial port options.
	/// </summary>
	public enum Parity
	{
		/// <summary>
		/// This is the library's own Parity enum, not the one in System.IO.Ports, so map values by
		/// name if you convert between them.
		/// </summary>
		None,
		Odd,
		Even,
		Mark,
		Space
	};

	/// <summary>
	/// Serial port options.
	/// </summary>
	public enum StopBits
	{
		/// <summary>
		/// Here None = 0 and One = 1; an integer cast to or from the System.IO.Ports StopBits,
		/// where One is 1 and OnePointFive is 3, gives the wrong value for OnePointFive.
		/// </summary>
		None,
		One,
		Two,
		OnePointFive
	};

	/// <summary>
	/// ISerialCommunication shall be used to read/write data to serial-com ports.
	/// (Normally) All implementations shall raise the eventhandler when new data 
	/// arrives. See event-handler documentation for known implementations.
	/// </summary>
	public interface ISerialCommunication : ICommunication
	{
		/// <summary>
		/// Gets the com-port name.
		/// </summary>
		string PortName { get;set;}
		/// <summary>
		/// Gets the com-port baudrate.
		/// </summary>
		int BaudRate { get; set; }
		/// <summary>
		/// Gets the com-port number of data bits.
		/// </summary>
		int DataBits { get; set; }
		/// <summary>
		/// Gets the com-port parity.
		/// </summary>
		Parity Parity { get; set; }
		/// <summary>
		/// Gets the number of com-port stop bits.
		/// </summary>
		StopBits StopBits { get; set; }
		/// <summary>
		/// Number of milliseconds in block-read method.
		/// </summary>
		int ReadTimeout { get; set; }
		/// <summary>
		/// Number of milliseconds in block-write method.
		/// </summary>
		int WriteTimeout { get; set; }
		/// <summary>
		/// Sets the logger. (All log messages are written as debug).
		/// </summary>
		ILogger Logger { set; }

		/// <summary>
		/// Clear the opneds comports input - when in operation such command is 
		/// expensive - use as few as possible.
		/// </summary>
		void ClearInputBuffer();

		/// <summary>
		/// Usage is not encouraged. Block-Read at most data.lenght bytes from opened comports.
		/// </summary>
		/// <param name="length">Number of bytes to read from comport.</param>
		/// <param name="data">Returns the read bytes.</param>
		/// <returns>(negative) Transceiving failed (no bytes read / written)</returns>
		bool Read(int length, out byte[] data);

		/// <summary>
		/// If true: Implementations use the industry stanard ReceivedDataEvent event to asynchronously send data. 
		/// Implementations may or may not support polling in addition.
		/// </summary>
		bool UseDataReceivedEvent { get; set;}
	}

	/// <summary>
	/// Interface for serial communication factory.
	/// </summary>
	public interface ISerialCommunicationFactory : IBaseHardwareDescription_2
	{
		/// <summary>
		/// Construct a COM port.
		/// </summary>
		/// <param name="port">The port to open.</param>
		ISerialCommunication Build(string port);

		/// <summary>
		/// Construct a COM port.
		/// </summary>
		/// <param name="port">The port to open.</param>
		ISerialCommunication Build(string port, int baudrate);

		/// <summary>
		/// Construct a COM port.
		/// </summary>
		/// <param name="port">The port to open.</param>
		ISerialCommunication Build(string port, int baudrate, int databits, Parity parity, StopBits stopbits);
	}
}
