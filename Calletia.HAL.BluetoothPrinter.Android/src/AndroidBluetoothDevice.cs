/*
 * Extends the shared Bluetooth device description with the native Android device it wraps.
 */
using daldelor.HAL;

namespace Calletia.HAL
{
	public class AndroidBluetoothDevice : BluetoothDevice
	{
        /// <summary>
        /// Android 
        /// </summary>
        public Android.Bluetooth.BluetoothDevice AndroidDevice { get; set; }
	}
}
