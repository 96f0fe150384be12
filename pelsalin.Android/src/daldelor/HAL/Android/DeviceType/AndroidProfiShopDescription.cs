using Android.OS;

namespace daldelor.HAL.Android.DeviceType;

public partial class AndroidProfiShop
{
    /// <summary>
    /// Gets the device's product name
    /// </summary>
    public string Description => Build.Product;

    /// <summary>
    /// Android reports no hardware version: 0.0
    /// </summary>
    public System.Version HardwareVersion => new System.Version();

    /// <summary>
    /// Gets the Android release, e.g. 10.0 or 7.1.2
    /// </summary>
    public System.Version FirmwareVersion => System.Version.Parse(Build.VERSION.Release.Contains('.') ? Build.VERSION.Release : Build.VERSION.Release + ".0");
}
