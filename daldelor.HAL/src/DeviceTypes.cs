/*
 * Names device models; only Unknown has an explicit value.
 */
namespace daldelor.HAL
{
    /// <summary>
    /// device types
    /// </summary>
    public enum DeviceTypes
    {
        /// <summary>
        /// unknown device
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Later members are numbered by position: SkeyeAllegro is 1 and each following name adds
        /// one, up to AndroidDeviceA920 at 41. Inserting or reordering members shifts every later
        /// value, which matters wherever these values are stored or compared as numbers.
        /// </summary>
        SkeyeAllegro,
        SkeyeAllegroLs,
        SkeyeAllegroLs2,
        SkeyeDart_CE60,
        SkeyeDart_WM65,
        SkeyeDartXke_CE60,
        SkeyeDartXke_WM65,
        SkeyeEMotion,
        SkeyePadXsl,
        SkeyePos,
        SkeyePosOutdoor,
        SkeyeIntegral,
        AlmexMobile,
        CalletiaBmcu2,
        CalletiaBmcu2_320,
        CalletiaChrist_270,
        CalletiaChrist_320,
        MotorolaMc55,
        MotorolaMc65,
        MotorolaMc75,
        MobileCompiaM3,
        MobileCompiaM3NewModel,
        MobileCompiaM3PlusMobile_WM50,
        MobileCompiaM3PlusMobile_WM61,
        MobileCompiaM3Sky,
        PartnerOt200,
        CalletiaKasse3,
        XperiaZ2Tablet,
        DesktopAutomat,
        CalletiaBmcu2_Tegra,
        DesktopClient,
        CalletiaKasse3D,
        AndroidDevice,
        CalletiaKasse3E,
        AndroidDeviceZVT,
        LinuxClient,
        DesktopClientNetStandard,
        AndroidProfiShop,
        AndroidProfiShopA920,
        AndroidDeviceAdyen,
        AndroidDeviceA920

    } // DEVICETYPES
}
