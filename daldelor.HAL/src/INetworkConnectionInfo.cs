using System;
using System.Net;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using daldelor.Logging;

namespace daldelor.HAL
{
    /// <summary>
    /// Captures the state of a network connection
    /// </summary>
    public interface INetworkConnectionInfo : INotifyPropertyChanged, IBaseHardwareDescription
    {
        /// <summary>
        /// Is e.g. the primary network connected to the internet? (R/O)
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Officially connected adapters (and their descriptions) (R/O); implementation defined at this time !!!
        /// </summary>
        ICollection<INetworkAdapterInfo> ConnectedNetworks { get; }

        /// <summary>
        /// Method call activated the query for Network connections            
        /// </summary>
        void Activate();

        /// <summary>
        /// Deactivates the query for Network connections
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Returns true if the activation was successfully invoked.
        /// </summary>
        bool IsActivated { get; }

        /// <summary>
        /// Initializes the module.
        /// </summary>
        void Init(ILogger logger);

        /// <summary>
        /// Time in MS between query for network status related changes
        /// </summary>
        int Period { get; set; }
    }

    /// <summary>
    /// Encapsulates some network adapter information, e.g. its name
    /// </summary>
    public interface INetworkAdapterInfo : IComparable<INetworkAdapterInfo>
    {
        /// <summary>
        /// Name of the connection
        /// </summary>
        string AdapterName { get; set; }

        /// <summary>
        /// Type of the connection identified by the module (important: not by the OS)
        /// </summary>
        ConnectionType ConnectionType { get; set; }

        /// <summary>
        /// IP address of the connection
        /// </summary>
        IPAddress CurrentIpAddress { get; set; }

        /// <summary>
        /// MAC address in hexadecimal in a format supported on all platforms, e.g. 00-22-1C-08-F3-3A
        /// </summary>
        string PhysicalAddress { get; set; }

        /// <summary>
        /// The type of this connection.
        /// </summary>
        /// <returns>Returns a value from the NetworkInterfaceType enumeration that identifies this interface.</returns>
        NetworkInterfaceType NetworkInterfaceType { get; set; }

        /// <summary>
        /// The current operational state of a network connection.
        /// </summary>
        OperationalStatus State { get; set; }
    }
}
