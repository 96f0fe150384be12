using System;

namespace daldelor.HAL
{
    /// <summary>
    /// base class for connection (serial, socket, bluetooth)
    /// </summary>
    public interface IBaseConnection : IBaseHardwareDescription, IDisposable
    {
        /// <summary>
        /// connect something
        /// </summary>
        /// <param name="timeout">the timeout to use</param>
        bool Connect(int timeout);
        /// <summary>
        /// graceful disconnect something
        /// </summary>
        bool Disconnect();

        /// <summary>
        /// connected or not?
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// number of transmitted bytes
        /// </summary>
        long BytesTransmitted { get; }
        /// <summary>
        /// number of received bytes
        /// </summary>
        long BytesReceived { get; }
        
        /// <summary>
        /// fired on connect 
        /// </summary>
        event EventHandler OnConnected;
        /// <summary>
        /// fires only after a graceful disconnect. Otherwise OnConnectionError will be fired!
        /// </summary>
        event EventHandler OnDisconnected;
        /// <summary>
        /// fired on connection error. After fatal error you must call Disconnect and Connect!
        /// </summary>
        event EventHandler<ConnectionErrorEventArgs> OnConnectionError;
    }

}
