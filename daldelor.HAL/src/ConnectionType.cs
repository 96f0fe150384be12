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

} //eoc
