/*
 * Builds the list of devices bonded to this phone's Bluetooth adapter and wraps each one as an
 * AndroidBluetoothDevice. The wrapper keeps the native Android device so a printer can open a
 * socket to it. SearchPairedPrinters rebuilds PairedPrinters from scratch on every call, and the
 * list holds every bonded device.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using daldelor.HAL;
using daldelor.Logging;
using Android.OS;
using Android.Content;
using Android.Util;

namespace Calletia.HAL
{
    public class BluetoothRadio : IBluetoothRadio
    {
        const string CN = "Calletia.HAL.BluetoothRadio.Android";

        #region IBluetoothRadio implementation
        public ILogger Logger { get; set; }

        #endregion 

        /// <summary>
        /// Null until SearchPairedPrinters first runs.
        /// </summary>
        public List<BluetoothDevice> PairedPrinters { get; private set; }

        #region IBaseHardwareDescription implementation

        public string Name { get { return CN; } }

        public string Description { get { return null; } }

        public Version HardwareVersion { get { return new Version(0, 0); } }

        public Version FirmwareVersion { get { return new Version(0, 0); } }

        public Version InterfaceVersion { get { return new Version(0, 0); } }

        #endregion

        #region IDisposable implementation
        public void Dispose()
        {
            // Empties the list in place, so callers holding the same list see it empty, while the
            // property stays non-null.
            if (PairedPrinters != null)
                PairedPrinters.Clear();
        }

        #endregion

        /// <summary>
        /// Always returns true; with no Bluetooth adapter, the list is simply empty.
        /// </summary>
        public bool SearchPairedPrinters()
        {
            PairedPrinters = getPairedDevices();

            return true;
        }

        private List<BluetoothDevice> getPairedDevices()
        {
            // DefaultAdapter is null on a device without Bluetooth, which then has no paired
            // devices.
            var paired = Android.Bluetooth.BluetoothAdapter.DefaultAdapter?.BondedDevices ?? new List<Android.Bluetooth.BluetoothDevice>();
            var devices = new List<BluetoothDevice>();

            foreach (var device in paired)
            {
                if (device.BondState == Android.Bluetooth.Bond.Bonded)
                {
                    // The address is rewritten before parsing, so 00:11:22:33:44:55 becomes
                    // 00-11-22-33-44-55 and then six bytes.
                    devices.Add(new AndroidBluetoothDevice()
                    {
                        AndroidDevice = device,
                        Name = device.Name,
                        Address = PhysicalAddress.Parse(device.Address.Replace(":", "-")).GetAddressBytes()
                    });
                }
            }

            return devices;
        }
    }


}
