using System;
using daldelor.Logging;

namespace daldelor.HAL
{
	/// <summary>
	/// Specifies suspend timeout options when on battery power.
	/// </summary>
	public enum SUSPEND_TIMEOUT_BATTERY
	{
		/// <summary>
		/// Invalid/unknown value
		/// </summary>
		UNKNOWN = -1,

		/// <summary>
		/// Zero turns the battery suspend timeout off; every other member's value is the timeout in
		/// seconds, so MINUTES_3 is 3 * 60 = 180.
		/// </summary>
		OFF = 0,

		/// <summary>
		/// The battery and AC enums share 60, 120 and 300 but not their other steps, so a cast
		/// between them only keeps its meaning for those values.
		/// </summary>
		MINUTES_1 = 60,

		MINUTES_2 = 120,

		MINUTES_3 = 180,

		MINUTES_4 = 240,

		MINUTES_5 = 300
	}

	/// <summary>
	/// Specifies suspend timeout options when on AC power.
	/// </summary>
	public enum SUSPEND_TIMEOUT_AC
	{
		/// <summary>
		/// Invalid/unknown value
		/// </summary>
		UNKNOWN = -1,

		/// <summary>
		/// Zero turns the AC suspend timeout off; the other values are seconds, for example
		/// MINUTES_30 is 30 * 60 = 1800.
		/// </summary>
		OFF = 0,

		MINUTES_1 = 60,

		MINUTES_2 = 120,

		MINUTES_5 = 300,

		/// <summary>
		/// The AC list goes up to 30 minutes, while the battery list stops at 5 minutes (300).
		/// </summary>
		MINUTES_10 = 600,

		MINUTES_15 = 900,

		MINUTES_30 = 1800
	}

	/// <summary>
	/// Specifies the display resolution.
	/// </summary>
	public enum RESOLUTION
	{
		/// <summary>
		/// Invalid/unknown value
		/// </summary>
		RES_UNKNOWN = -1,

		/// <summary>
		/// 176x144 pixels (QCIF)
		/// </summary>
		RES_176_144 = 0,

		/// <summary>
		/// 320x240 pixels (QVGA)
		/// </summary>
		RES_320_240 = 10,

		/// <summary>
		/// 352x288 pixels (CIF)
		/// </summary>
		RES_352_288 = 20,

		/// <summary>
		/// 640x480 pixels (VGA)
		/// </summary>
		RES_640_480 = 30,

		/// <summary>
		/// 800x600 pixels (SVGA)
		/// </summary>
		RES_800_600 = 40,

		/// <summary>
		/// 1280x960 pixels
		/// </summary>
		RES_1280_960 = 50,

		/// <summary>
		/// 1280x1024 pixels (SXGA)
		/// </summary>
		RES_1280_1024 = 60,

		/// <summary>
		/// 1600x1200 pixels (UXGA)
		/// </summary>
		RES_1600_1200 = 70
	}

    /// <summary>
    /// Device1 interface -- functions are legacy and should be superseded by Device2
    /// </summary>
    public interface IDevice1 : IBaseHardwareDescription, IDisposable
    {
        /// <summary>
        /// Returns a unique serial id
        /// </summary>
        string SerialID { get; }

        /// <summary>
        /// Control backlight brightness.
        /// </summary>
        BACKLIGHT_BRIGHTNESS BacklightBrightness { get; set; }

        /// <summary>
        /// Control the time until backlight dimms; AC.
        /// </summary> 		
        int BacklightTimeoutAC { get; set; }

        /// <summary>
        /// Control the time until backlight dimms; battery.
        /// </summary> 
        int BacklightTimeoutBattery { get; set; }

        /// <summary>
        /// Hides the operating systems taskbar.
        /// </summary>
        bool TaskbarVisible { get; set; }

        /// <summary>
        /// If set to true (default), application will start when operating system starts. If set to false, the application will not be started and needs to be awoken using the JCP daemon .
        /// </summary>
        bool RequestApplicationExecution { get; set; }

        /// <summary>
        /// Initialise the device and bring up underlying services.
        /// </summary>
        bool Init(ILogger logger);

        /// <summary>
        /// If true, raw touchscreen events trigger a click sound.
        /// </summary>
        bool GetScreenTapSounds();

        /// <summary>
        /// Sets, if raw touchscreen events should trigger a click sound.
        /// </summary>
        bool SetScreenTapSounds(bool makeTapSounds);

        /// <summary>
        /// Gets the AC suspend (timeout) parameter of the operating system.
        /// </summary>
        SUSPEND_TIMEOUT_AC GetSuspendTimeoutAC();

        /// <summary>
        /// Sets the AC suspend (timeout) parameter of the operating system.
        /// </summary>
        bool SetSuspendTimeoutAC(SUSPEND_TIMEOUT_AC wantedTimeout, bool useNextHighest, ref SUSPEND_TIMEOUT_AC setTimeout);

        /// <summary>
        /// Gets the battery suspend (timeout) parameter of the operating system.
        /// </summary>
        SUSPEND_TIMEOUT_BATTERY GetSuspendTimeoutBattery();

        /// <summary>
        /// Sets the battery suspend (timeout) parameter of the operating system.
        /// </summary>
        bool SetSuspendTimeoutBattery(SUSPEND_TIMEOUT_BATTERY wantedTimeout, bool useNextHighest, ref SUSPEND_TIMEOUT_BATTERY setTimeout);
    }
}
