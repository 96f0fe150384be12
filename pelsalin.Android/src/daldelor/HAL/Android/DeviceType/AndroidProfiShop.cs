using System.Diagnostics.CodeAnalysis;
using Android.OS;

namespace daldelor.HAL.Android.DeviceType;

/// <summary>
/// General hardware type for android device
/// </summary>
[SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1649:File name should match first type name", Justification = "Reviewed. Suppression is OK here.")]
public partial class AndroidProfiShop : IDeviceType
{
    /// <summary>
    /// Gets unique device type
    /// </summary>
    public DeviceTypes DeviceType
    {
        // Always reports AndroidProfiShop, whatever the actual device is.
        get { return DeviceTypes.AndroidProfiShop; }
    }

    /// <summary>
    /// Gets device name
    /// </summary>
    public string Name
    {
        get
        {
            // Manufacturer and model are joined with no separator between them.
            return Build.Manufacturer + Build.Model;
        }
    }

    /// <summary>
    /// Gets interface version of this device
    /// </summary>
    public System.Version InterfaceVersion
    {
        get
        {
            // Always reports version 0.0.
            return new System.Version();
        }
    }

    /// <summary>
    /// Dispose device interfaces
    /// </summary>
    public void Dispose()
    {
    }
}
