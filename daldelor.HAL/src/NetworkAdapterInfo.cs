using System;
using System.Net;
using System.Net.NetworkInformation;

namespace daldelor.HAL
{
    public class NetworkAdapterInfo : INetworkAdapterInfo, IComparable<INetworkAdapterInfo>
    {
        /// <summary>
        /// get/set the friendly name of the network adapter
        /// </summary>
        public String AdapterName { get; set; }

        /// <summary>
        /// get/set the connection type of the network adapter
        /// </summary>
        public ConnectionType ConnectionType { get; set; }

        /// <summary>
        /// get/set the physical (hardware) address of the network adapter
        /// </summary>
        public string PhysicalAddress { get; set; }

        /// <summary>
        /// get/set the NIC type
        /// </summary>
        public NetworkInterfaceType NetworkInterfaceType { get; set; }

        /// <summary>
        /// get/set the IP address of the adapter
        /// </summary>
        public System.Net.IPAddress CurrentIpAddress { get; set; }

        /// <summary>
        /// get/set the current state of the network interface
        /// </summary>
        public OperationalStatus State { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        public NetworkAdapterInfo()
        {
            this.AdapterName = String.Empty;
            this.ConnectionType = ConnectionType.Undefined;
            this.PhysicalAddress = String.Empty;
            this.NetworkInterfaceType = NetworkInterfaceType.Unknown;
            this.CurrentIpAddress = IPAddress.Any;
            this.State = OperationalStatus.Unknown;
        }

        /// <summary>
        /// Compares by name, then NIC type, then IP text, then MAC, then state; 0 means all of
        /// these match. ConnectionType is not compared.
        /// </summary>
        public int CompareTo(INetworkAdapterInfo other)
        {
            if (this.AdapterName != other.AdapterName)
                return this.AdapterName.CompareTo(other.AdapterName);
            if (this.NetworkInterfaceType != other.NetworkInterfaceType)
                return this.NetworkInterfaceType.CompareTo(other.NetworkInterfaceType);
            if (this.CurrentIpAddress.Equals(other.CurrentIpAddress) == false)
                return this.CurrentIpAddress.ToString().CompareTo(other.CurrentIpAddress.ToString());
            if (this.PhysicalAddress != other.PhysicalAddress)
                return this.PhysicalAddress.CompareTo(other.PhysicalAddress);
            if (this.State != other.State)
                return this.State.CompareTo(other.State);
            return 0;
        }
    } //eoc
}
