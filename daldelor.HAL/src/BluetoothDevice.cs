/*
 * Describes a Bluetooth device by name, port name and address, and recomputes Id from the address
 * each time Address is set, since Id has no public setter.
 */
using System;

namespace daldelor.HAL
{
    public class BluetoothDevice
    {
        #region properties

        private byte[] _address;
        public string PortName { get; set; }
        public string Name { get; set; }
        public string Id { get; private set; }
        public byte[] Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
                this.Id = generateIdFromAddress(value);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Reverses a copy of the bytes so the caller's array keeps its order, then writes
        /// uppercase hex without separators and trims leading zeros: {0x56, 0x34, 0x12, 0x00}
        /// becomes "00-12-34-56", then "00123456", then "123456".
        /// </summary>
        private string generateIdFromAddress(byte[] address)
        {
            byte[] addressReversed = address.Clone() as byte[];
            Array.Reverse(addressReversed);
            return BitConverter.ToString(addressReversed).Replace("-", string.Empty).TrimStart(new char[] { '0' });
        }

        #endregion

        #region public methods

        public override string ToString()
        {
            return this.Name;
        }

        #endregion
    }
}
