using System.Collections.Generic;

using InteropServices = System.Runtime.InteropServices;

using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// Info about filesystem flags and attributes
	/// </summary>
	public interface IFileSystemInfo1 : IBaseHardwareDescription
	{
		/// <summary>
		/// Gets if the filesystem is mounted on internal flash
		/// </summary>
		bool IsFlashDisk(string folder);

		/// <summary>
		/// Gets the if the filesystem is mounted on a removable storage device (like USB)
		/// </summary>
		bool IsRemovableStorage(string folder);

		/// <summary>
		/// Gets if the filesystem is saved across reboots
		/// </summary>
		bool IsPersistent(string folder);

		/// <summary>
		/// Gets if the filesystem is volatile
		/// </summary>
		bool IsVolatile(string folder);

		/// <summary>
		/// Gets a list of all available mount points
		/// </summary>
		List<string> MountPoints { get; }

		/// <summary>
		/// Gets a list including all flash disk mount points
		/// </summary>
		List<string> FlashDiskMountPoints { get; }

		/// <summary>
		/// Gets a list including all removable storage mount points
		/// </summary>
		List<string> RemovableStorageMountPoints { get; }
	}
}
