using System.Net;
using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// WLAN authentication types.
	/// </summary>
	public enum WLANAuthentication
	{
		/// <summary>
		/// These numbers may be passed straight to the platform, so keep them as they are.
		/// </summary>
		Open = 0,
		Shared = 1,
		WPA = 2,
		WPA_PSK = 3,
		WPA2 = 4,
		WPA2_PSK = 5
	}

	/// <summary>
	/// WLAN encryption types.
	/// </summary>
	public enum WLANEncryption
	{
		/// <summary>
		/// Only TKIP and AES can be chosen, and there is no value for no encryption, so an Open
		/// network still has to pass one of them.
		/// </summary>
		TKIP = 0,
		AES = 1
	}

	/// <summary>
	/// Manages the WLAN module.
	/// </summary>
	public interface IWLAN1 : IBaseConnection
	{
		/// <summary>
		/// Gets the MAC address of the integrated wireless LAN adapter.
		/// </summary>
		string MACAddress { get;}

		/// <summary>
		/// Initializes the wlan module.
		/// </summary>
		/// <remarks>
		/// The parameter adhoc is ignored on WinCE and Win32 platforms. Rather the method ignores the parameter.
		/// The selected connection mode on the targeted ouput is done via gui and remains be unchanged during the process lifetime.
		/// </remarks>
		/// <param name="ssid">Wireless SSID.</param>
		/// <param name="key">Wireless key.</param>
		/// <param name="encryption">Encryption type.</param>
		/// <param name="authentication">Authentication type.</param>
		/// <param name="adHoc">Ad-Hoc mode (peer-to-peer).</param>
		/// <returns>True on success.</returns>
		bool Init(string ssid, string key, WLANEncryption encryption, WLANAuthentication authentication, bool adHoc);

		/// <summary>
		/// Initializes the wlan module, sets it up and powers it on. This is the preferred method to setup an adapter for use.
		/// This method requires DHCP support and such flag is set to true in the underlying AccessPointProperties object.
		/// The underlying accesspoint object, however, specifies std properties AUTODNS and AUTOTCPIP.
		/// </summary>
		/// <remarks>
		/// The parameter adhoc is ignored on WinCE and Win32 platforms. Rather the method ignores the parameter.
		/// The selected connection mode on the targeted ouput is done via gui and remains be unchanged during the process lifetime.
		/// </remarks>
		/// <param name="ssid">Wireless SSID.</param>
		/// <param name="key">Wireless key.</param>
		/// <param name="encryption">Encryption type.</param>
		/// <param name="authentication">Authentication type.</param>
		/// <param name="adHoc">Adhoc for Ad-Hoc mode (peer-to-peer).</param>
		/// <param name="ipAddress">No dhcp: WIFI ipaddress.</param>
		/// <param name="subnetMask">No dhcp: WIFI subnetmask.</param>
		/// <param name="gateway">No dhcp: WIFI gateway.</param>
		bool Init(string ssid, string key, WLANEncryption encryption, WLANAuthentication authentication, bool adHoc, IPAddress ipAddress, IPAddress subnetMask, IPAddress gateway);

		/// <summary>
		/// Powers on the WLAN adapter.
		/// </summary>
		/// <returns>True on success.</returns>
		bool PowerOn();

		/// <summary>
		/// Powers off the WLAN adapter.
		/// </summary>
		/// <returns>True on success.</returns>
		bool PowerOff();

		/// <summary>
		/// The SSID.
		/// </summary>
		string SSID { get; }

		/// <summary>
		/// Returns the connection speed of our network interface in bps, or 0 if the interface is not connected to a network.
		/// </summary>
		long ConnectionSpeed { get;}
	}

	/// <summary>
	/// Manages the WLAN module.
	/// </summary>
	public interface IWLAN1_1 : IBaseConnection
	{
		/// <summary>
		/// Gets the MAC address of the integrated wireless LAN adapter.
		/// </summary>
		string MACAddress { get;}

		/// <summary>
		/// Determines if the adapter is on or off.
		/// </summary>
		bool IsOn { get; }

		/// <summary>
		/// The SSID.
		/// </summary>
		string SSID { get; }

		/// <summary>
		/// Device's current IP address.
		/// </summary>
		IPAddress IPAddress { get; }

		/// <summary>
		/// Device's current subnet mask.
		/// </summary>
		IPAddress SubnetMask { get; }

		/// <summary>
		/// Device's current DNS. The value may be null.
		/// </summary>
		IPAddress DNS { get; }

		/// <summary>
		/// Device's current gateway. The value may be null.
		/// </summary>
		IPAddress Gateway { get; }

		/// <summary>
		/// Window's wireless adapter supports a name that must be set.
		/// </summary>
		bool Init(string nicname, ILogger logger);

		/// <summary>
		/// Windows stores all bound wlan access point on a per device basis. Use this method to remove all bound wlan access points.
		/// </summary>		
		bool ClearAllAccessPoints();

		/// <summary>
		/// AccessPointProperties.
		/// </summary>
		/// <param name="ssid">Wireless SSID.</param>
		/// <param name="key">Wireless key.</param>
		/// <param name="encryption">Encryption type.</param>
		/// <param name="authentication">Authentication type.</param>
		/// <param name="adHoc">Ad-Hoc mode (peer-to-peer).</param>
		bool Setup(string ssid, string key, WLANEncryption encryption, WLANAuthentication authentication, bool adHoc);

		/// <summary>
		/// Setup an IWLAN1 module to be used to logon to a network or power on/off the wlan adapter.
		/// This should be the first method invoked on the API.
		/// Subsequently, invoke PowerOn to switch on the adapter and make use of it.
		/// 
		/// If DHCP is true, the passed IP, subnetmask, dns and gateway are IGNORED.
		/// </summary>
		/// <remarks>
		/// Param dns and gateway may be null. This is propagated to the underlying implementation!
		/// </remarks>
		/// <param name="ssid">Wireless SSID.</param>
		/// <param name="key">Wireless key.</param>
		/// <param name="encryption">Encryption type.</param>
		/// <param name="authentication">Authentication type.</param>
		/// <param name="adHoc">Ad-Hoc mode (peer-to-peer).</param>
		/// <param name="ipAddress">No DHCP: device IP address.</param>
		/// <param name="subnetMask">No DHCP: device subnet mask.</param>
		/// <param name="dns">No DHCP: device DNS. Can be null.</param>
		/// <param name="gateway">No DHCP: device gateway. Can be null.</param>
		/// <returns>True on success.</returns>
		bool Setup(string ssid, string key, WLANEncryption encryption, WLANAuthentication authentication, bool adHoc, IPAddress ipAddress, IPAddress subnetMask, IPAddress dns, IPAddress gateway);

		/// <summary>
		/// Powers on the WLAN adapter.
		/// </summary>
		/// <returns>True on success.</returns>
		bool PowerOn();

		/// <summary>
		/// Powers off the WLAN adapter.
		/// </summary>
		/// <returns>True on success.</returns>
		bool PowerOff();

		/// <summary>
		/// Gets the signal strength in percent [0-100]. The value is OK if >25. Between 15 and 25 the signal is weak.
		/// Below 15 a signal loss and shutdown may occur.
		/// </summary>
		int SignalStrength { get;}

		/// <summary>
		/// Returns the connection speed of our network interface in bps, or 0 if the interface is not connected to a network.
		/// </summary>
		long ConnectionSpeed { get;}
	}
}
