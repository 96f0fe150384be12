using System;
using daldelor.HAL;
using daldelor.Logging;
using Android.OS;
using Android.Content;
using Android.Util;
using Java.Util;

namespace Calletia.HAL
{
	public class BluetoothPrinter : IBluetoothPrinter
	{
        private const string CN = "Calletia.HAL.BluetoothPrinter.Android.";

		#region Private Member Variables

        private BluetoothDevice _device = default(BluetoothDevice);
        private AndroidBluetoothDevice _androidDevice = null;

        protected Android.Bluetooth.BluetoothSocket _port = null;

		#endregion Private Member Variables

		#region IBaseHardwareDescription Implementation

		public ILogger Logger { get; set; }

		public string Name { get; set; }

		public string Description
		{
			get {
				return this.GetType().FullName;
			}
		}

		public Version FirmwareVersion
		{
			get { return new Version(0,0,0,0); }
		}

		public Version HardwareVersion
		{
			get { return new Version(0, 0, 0, 0); }
		}

		public Version InterfaceVersion
		{
			get { return new Version(0, 0, 0, 0); }
		}

		#endregion

		#region IBoxDeviceDescription Implementation	
		public BluetoothDevice Device
		{
			get { return _device; }
			set { 
				_device = value;
                // Kept as the Android subtype because OpenComPort needs the native device; any
                // other BluetoothDevice leaves this null.
                _androidDevice = value as AndroidBluetoothDevice;
			}
		}
		#endregion

		#region Not Needed - Used to open and close a COM Connection	

		///<summary>
		/// Closes the com port if it is open
		///</summary>
		public void Deinit()
		{
			CloseComPort();
		}


		public void Dispose()
		{
			Deinit();

			// Setting through the property also clears the Android device reference.
			this.Device = null;
		}

		///<summary>
		/// Nothing to init on a com
		///</summary>
		public bool Init()
		{
			return true;
		}

		#endregion	


		#region Interact Directly with FNK while needed

        /// <summary>
        /// Each print opens and closes its own connection, so the port must be closed beforehand or
        /// OpenComPort throws; a failed open returns false here and Send then reports the port not
        /// open. The port is closed even when Send throws.
        /// </summary>
        public void Print(byte[] document)
		{		
			OpenComPort();
			try
			{
				Send(document);
			}
			finally
			{
				CloseComPort();
			}
		}
		
		///<summary>
		/// Sends a prepare Traffic capture to the open port
		///</summary>
		/// <exception cref="ApplicationException">Port is null or not open or port not responding.</exception>
        public byte[] Send(byte[] data)
		{
            if (_port != null && _port.IsConnected)
            {
                try
                {
                    _port.OutputStream.Write(data, 0, data.Length);
                }
                catch (Exception ex)
                {
                    onLog(LogLevel.Error, ex.Message, "Send");
                    throw;
                }
            }
            else
            {
                onLog(LogLevel.Warning, "Port is not open", "Send");
                throw new ApplicationException("Port not open.");
            }

            // Nothing is read back from the printer; replies come only through Read.
            return new byte[] { };
		}

		///<summary>		
		/// Opens up the com port of the assigned device.
		///</summary>
		/// <exception cref="InvalidOperationException">Port already opened.</exception>
		/// <returns> Returns true when open, false if not able to connect</returns>
		public bool OpenComPort()
		{
            string functionName = "OpenComPort()";

            // A second open without a close is refused so an existing socket is never orphaned.
            if (_port != null)
            {
                throw new InvalidOperationException("port already opened");
            }

            try
            {
                // The Serial Port Profile service UUID; an RFCOMM socket to this record gives a
                // plain byte stream to the printer.
                var uuid = UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");               
                
                _port = _androidDevice.AndroidDevice.CreateRfcommSocketToServiceRecord(uuid);
                _port.Connect();

                onLog(LogLevel.Trace, _port.IsConnected.ToString(), functionName);

                return _port.IsConnected;
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Error, ex.Message, functionName);
                onLog(LogLevel.Error, ex.StackTrace, functionName);
                // Closing and clearing the port on failure lets a later call try again instead of
                // hitting the already-opened check.
                CloseComPort();

                return false;
            }
		}

		public void CloseComPort()
		{
            if (_port != null)
            {
                try
                {
                    _port.Close();
                }
                catch (Exception ex)
                {
                    onLog(LogLevel.Warning, ex.Message, "CloseComPort()");
                    onLog(LogLevel.Warning, "failed to close printer com port after printing.", "CloseComPort()");
                }
                finally
                {
                    // The field is cleared even when Close throws, so the next open is always
                    // allowed.
                    _port = null;
                }
            }
		}

        public bool Read(ref byte[] buf, int timeoutmsec)
        {
            if (_port == null)
            {
                throw new NullReferenceException("Port is null");
            }

            if (!_port.IsConnected)
            {
                throw new ApplicationException("Port not connected.");
            }

            try
            {
                // Android socket streams may not support timeouts, in which case the read can
                // block indefinitely.
                if(_port.InputStream.CanTimeout)
                {
                    _port.InputStream.ReadTimeout = timeoutmsec;
                }

                // The byte count is not returned; true means only that no exception occurred, and
                // the buffer may be partly filled.
                _ = _port.InputStream.Read(buf, 0, buf.Length);
                return true;
                
            }
            catch (Exception ex)
            {
                onLog(LogLevel.Error, ex.Message, "Read");
                return false;
            }
        }
		#endregion
		
		#region Object Overrides

		public override bool Equals(object obj)
		{
			var other = obj as BluetoothPrinter;
			
			if(other == null)
			    return false;
			
            // Address is compared byte by byte, since arrays otherwise compare by reference.
            if(_androidDevice == null || other._androidDevice == null) return false;

            if (!((System.Collections.IStructuralEquatable)_androidDevice.Address).Equals(other._androidDevice.Address, System.Collections.StructuralComparisons.StructuralEqualityComparer)) return false;

            // Both the address and the name must match for two entries to count as the same
            // printer.
            if (Name != other.Name) return false;

			return true;
		}
		#endregion

		#region Logging

        void onLog(LogLevel lvl, string msg, string loc)
        {
			// Logging is skipped when no logger is set.
			if(Logger != null) Logger.Write(lvl, msg, CN + "." + loc);
        }

		#endregion
	}
}
