using System;
using System.IO;

namespace Calletia.Aux
{
    /// <summary>
    /// Runtime inspector.
    /// 
    /// Checks whether the code runs in the visual designer
    /// </summary>
	public static class RuntimeInspector
	{
		/// <summary>
		/// Gets a value indicating whether the code is running in the visual designer
		/// </summary>
		public static bool IsDesigntime
		{
			get { return !IsRuntime; }
		}

		/// <summary>
		/// Gets a value indicating whether the code is not running in the visual designer
		/// </summary>
		public static bool IsRuntime
		{
			// Any application domain whose name contains "DefaultDomain" counts as design time.
			get { return !AppDomain.CurrentDomain.FriendlyName.Contains("DefaultDomain"); }
		}

		/// <summary>
		/// Detects whether code is running on a windows embedded compact platform
		/// </summary>
		public static bool IsWindowsCE
		{
			get { return Environment.OSVersion.Platform == PlatformID.WinCE; }
		}

		/// <summary>
		/// Detects a linux OS by examining the /etc/os-release file
		/// </summary>
		public static bool IsLinux
		{
			// The file is required as well; a Unix system without it is reported as Android
			// instead.
			get { return Environment.OSVersion.Platform == PlatformID.Unix && File.Exists("/etc/os-release"); }
		}

		/// <summary>
		/// Detects a linux OS by examining the /etc/os-release file, which is not existing on Android
		/// </summary>
		public static bool IsAndroid
		{
			// This is true on any Unix platform that lacks /etc/os-release, not only Android;
			// IsLinux and IsAndroid never both hold.
			get { return Environment.OSVersion.Platform == PlatformID.Unix && !File.Exists("/etc/os-release"); }
		}

		/// <summary>
		/// Detects whether code is running on a windows NT platform
		/// </summary>
		public static bool IsWindows
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}
	}
}
