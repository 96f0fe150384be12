using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// Holds queries that only make sense on a particular platform.
	/// </summary>
	public interface IPlatformSpecific : IBaseHardwareDescription_2
	{
		/// <summary>
		/// Returns a struct that describes the total physical amount of memory as well as the amount of memory available to the device user.
		/// </summary>
		MemoryInfo GetMemoryInfo();
	}
}
