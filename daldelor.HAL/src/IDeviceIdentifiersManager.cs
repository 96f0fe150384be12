using System;
using System.Collections.Generic;
using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// Interface to retrieve device identifiers. This might be extended to be ale to set device identifiers on some devices.
	/// </summary>
	public interface IDeviceIdentifiersManager : IBaseHardwareDescription, System.IDisposable
	{
		/// <summary>
		/// Get or set the device identifier
		/// </summary>
		string DeviceIdentifier { get; set;}

		/// <summary>
		/// Get a list of eligible device identifiers (should include DeviceIdentifier)
		/// </summary>
		IList<string> EligibleIdentifiers { get;}

		/// <summary>
		/// Init the hal module
		/// </summary>
		void Init(ILogger logger, string licencepath);
	}

}
