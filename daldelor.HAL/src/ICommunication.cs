using System;

namespace daldelor.HAL
{
    /// <summary>
    /// main interface for communication between two parties
    /// </summary>
    public interface ICommunication : IDisposable
    {
        /// <summary>
        /// opens the communication according to implementation.
        /// </summary>
        /// <returns>true if success</returns>
        bool OpenConnection();

        /// <summary>
        /// closes the communication according to implementation.
        /// </summary>
        void CloseConnection();

        /// <summary>
        /// used to send any stream of data
        /// </summary>
        /// <param name="data">the data to send</param>
        void SendData(byte[] data);

        /// <summary>
        /// just occurs on incoming data
        /// </summary>
        event Action<byte[]> DataReceived;
    }
}
