using System;
using System.Net;
using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// Manages a wired network adapter.
	/// </summary>
	public interface INIC1 : IBaseConnection
	{
		/// <summary>
		/// Initializes the network adapter with the given name.
		/// </summary>
		/// <param name="name">Name of the network adapter.</param>
		/// <param name="logger">Logging implementation.</param>
		void Init(string name, ILogger logger);

		/// <summary>
		/// Gets or sets if the adapter obtains its address via DHCP.
		/// </summary>
		bool DHCP { get; set; }

		/// <summary>
		/// Adapter's current IP address.
		/// </summary>
		IPAddress CurrentIP { get; }

		/// <summary>
		/// Adapter's current subnet mask.
		/// </summary>
		IPAddress CurrentMask { get; }

		/// <summary>
		/// Adapter's current DNS.
		/// </summary>
		IPAddress CurrentDNS { get; }

		/// <summary>
		/// Adapter's current gateway.
		/// </summary>
		IPAddress Gateway { get; }

		/// <summary>
		/// Renews the DHCP lease of the adapter.
		/// </summary>
		void RenewDHCP();

		/// <summary>
		/// Configures a static address for the adapter.
		/// </summary>
		/// <param name="ip">Device IP address.</param>
		/// <param name="mask">Device subnet mask.</param>
		/// <param name="dns">Device DNS.</param>
		/// <param name="gateway">Device gateway.</param>
		/// <returns>True on success.</returns>
		bool Configure(IPAddress ip, IPAddress mask, IPAddress dns, IPAddress gateway);
	}

	/// <summary>
	/// Creates network adapter modules.
	/// </summary>
	public interface INICProvider1 : IBaseHardwareDescription, IDisposable
	{
		/// <summary>
		/// Creates a network adapter module.
		/// </summary>
		INIC1 Create();
	}
}
