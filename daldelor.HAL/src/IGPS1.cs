using System;
using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// Manages the GPS services.
	/// </summary>
	public interface IGPS1 : IBaseHardwareDescription
	{
		/// <summary>
		/// This event is raised each time there is a new location information available from the GPS component.
		/// </summary>
		event EventHandler<GPSEventArgs> OnGPSData;

		/// <summary>
		/// Activates the GPS component of the device.
		/// </summary>
		/// <returns>True on success.</returns>
		bool Activate();

		/// <summary>
		/// De-Activates the GPS component of the device.
		/// </summary>
		/// <returns>True on success.</returns>
		bool Deactivate();

		/// <summary>
		/// Initializes the GPS module. This is mandatory before calling any other function.
		/// </summary>
		/// <param name="logger">Logging implementation.</param>
		/// <returns>True on success.</returns>
		bool Init(ILogger logger);
	}
}
