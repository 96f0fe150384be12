using System;

namespace daldelor.HAL
{
    /// <summary>
    /// shows a connection type
    /// </summary>
    public enum ConnectionType : byte
    {
        /// <summary>
        /// unknown connection type
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Local Area Network
        /// </summary>
        LAN = 1,
        /// <summary>
        /// Wireless LAN
        /// </summary>
        WLAN = 2,
        /// <summary>
        /// GSM packet oriented network
        /// </summary>
        GPRS = 3
    }

    /// <summary>
    /// contains an connection info
    /// </summary>
    public interface INetworkAdapterInfo
    {
        /// <summary>
        /// get/set the friendly name of the network adapter
        /// </summary>
        String AdapterName { get; set; }
        /// <summary>
        /// get/set the connection type of the network adapter
        /// </summary>
        ConnectionType ConnectionType { get; set; }
        /// <summary>
        /// get the physical (hardware) address of the network adapter
        /// </summary>
        String PhysicalAddress { get; set; }
        /// <summary>
        /// get the NIC type
        /// </summary>
        System.Net.NetworkInformation.NetworkInterfaceType NetworkInterfaceType { get; set; }        
        /// <summary>
        /// get the IP address of the adapter
        /// </summary>
        System.Net.IPAddress CurrentIpAddress { get; set; }
        /// <summary>
        /// get the current state of the network interface
        /// </summary>
        System.Net.NetworkInformation.OperationalStatus State { get; set; }

        /// <summary>
        /// Part of the contract so that adapters can be sorted through the interface alone.
        /// </summary>
        int CompareTo(INetworkAdapterInfo other);
    }

} //eoc
