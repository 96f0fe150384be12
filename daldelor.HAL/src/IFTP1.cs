/*
 * Declares an FTP client module: Init takes the server, port and credentials, and the connect,
 * directory and upload calls each report success as a bool.
 */
using System;

using daldelor.Logging;

namespace daldelor.HAL
{
	public interface IFTP1 : IBaseHardwareDescription
	{
		/// <summary>
		/// The port is an Int16, so only values up to 32767 fit.
		/// </summary>
		IFTP1 Init(ILogger logger, string server, Int16 port, String user, String password);

		bool Connect();

		bool Disconnect();

		bool ChangeDirectory(string directory);

		bool CreateDirectory(string directory);
		
		bool UploadFile(string filename, string serverFilename);

		string User { get;}
		
		string Server { get;}

		Int16 Port { get;}
	}
}
