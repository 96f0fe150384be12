using System;
using System.Collections.Generic;
using daldelor.Logging;

namespace daldelor.HAL
{
    /// <summary>
    /// Specifies the power status.
    /// </summary>
    public enum PowerStatus
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,

        /// <summary>
        /// Resumed
        /// </summary>
        Resumed,

        /// <summary>
        /// Suspending
        /// </summary>
        Suspending
    }

    /// <summary>
    /// Specifies the result of set-operations for a Device2-interface.
    /// </summary>
    public enum DeviceSetState
    {
        /// <summary>
        /// Setting succeeded
        /// </summary>
        Succeeded,

        /// <summary>
        /// Setting failed
        /// </summary>
        Failed,

        /// <summary>
        /// Setting succeeded but deviates from wanted setting
        /// </summary>
        SucceededModifiedValue,

        /// <summary>
        /// Malformed value client provided; setting failed as well
        /// </summary>
        FailedMalformedValue
    }

	/// <summary>
	/// Device2 interface.
	/// </summary>
	public interface IDevice2 : IBaseHardwareDescription, IDisposable
	{
        /// <summary>
        /// Current Backlight brightness: AC
        /// </summary>
        int BacklightBrightnessAC { get; }

        /// <summary>
        /// Current Backlight brightness: Battery
        /// </summary>
        int BacklightBrightnessBattery { get; }

        /// <summary>
        /// Returns a unique serial id.
        /// </summary>
        string SerialID { get; }
        
        /// <summary>
        /// Ordered (low->high) list of possible display backlight timeout values for battery power.
        /// </summary>
        List<int> DisplayBacklightTimeoutsBattery { get; }

        /// <summary>
        /// Ordered (low->high) list of possible display backlight timeout values for AC power.
        /// </summary>
        List<int> DisplayBacklightTimeoutsAC { get; }

        /// <summary>
        /// Timeout-time after which the display backlight shall be turned off when on battery.
        /// </summary>
        int DisplayBacklightTimeoutSecondsBattery { get; }

        /// <summary>
        /// Timeout-time after which the display backlight shall be turned offwhen on AC power.
        /// </summary>
        int DisplayBacklightTimeoutSecondsAC { get; }

        /// <summary>
        /// Ordered (low->high) list of possible keypad backlight timeout values for battery power.
        /// </summary>
        List<int> KeypadBacklightTimeoutsBattery { get; }

        /// <summary>
        /// Ordered (low->high) list of possible keypad backlight timeout values for AC power.
        /// </summary>
        List<int> KeypadBacklightTimeoutsAC { get; }

        /// <summary>
        /// Timeout-time after which the keypad backlight shall be turned off when on battery.
        /// </summary>
        int KeypadBacklightSecondsBattery { get; }

        /// <summary>
        /// Timeout-time after which the keypad backlight shall be turned off when on AC power.
        /// </summary>
        int KeypadBacklightSecondsAC { get; }

        /// <summary>
        /// Ordered (low->high) list of possible timeout-times after which the device shall suspend when on battery power.
        /// </summary>
        List<int> SuspendTimeoutsBattery { get; }

        /// <summary>
        /// Ordered (low->high) list of possible timeout-times after which the device shall suspend when on AC power.
        /// </summary>
        List<int> SuspendTimeoutsAC { get; }

        /// <summary>
        /// Timeout-time after which the device shall suspend when on battery power.
        /// </summary>
        int SuspendTimeoutBattery { get; }

        /// <summary>
        /// Timeout-time after which the device shall suspend when on AC power.
        /// </summary>
        int SuspendTimeoutAC { get; }

        /// <summary>
        /// Initialise the device, bring up underlying services.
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
        /// Hides or shows the operating systems taskbar.
        /// </summary>
        /// <param name="visible">Must be true to set the taskbar visible.</param>
        DeviceSetState SetTaskbarVisible(bool visible);

        /// <summary>
        /// Set display backlight brightness (in percent) for battery power.
        /// </summary>
        /// <param name="percentBrightness">Wanted value in percent (0-100). Values outside this range are rejected.</param>        
        DeviceSetState SetBacklightBrightnessBattery(int percentBrightness);

        /// <summary>
        /// Set display backlight brightness (in percent) for AC.
        /// </summary>
        /// <param name="percentBrightness">Wanted value in percent (0-100). Values outside this range are rejected.</param>                
        DeviceSetState SetBacklightBrightnessAC(int percentBrightness);

        /// <summary>
        /// Set timeout-time after which the display backlight shall be turned off, when on battery.
        /// </summary>
        DeviceSetState SetDisplayBacklightTimeoutSecondsBattery(int wantedTimeoutSeconds, bool useNextHighest);

        /// <summary>
        /// Set timeout-time after which the display backlight shall be turned off, when on AC power.
        /// </summary>
        DeviceSetState SetDisplayBacklightTimeoutSecondsAC(int wantedTimeoutSeconds, bool useNextHighest);

        /// <summary>
        /// Set timeout-time after which the keypad backlight shall be turned off, when on battery.
        /// </summary>
        DeviceSetState SetKeypadBacklightTimeoutSecondsBattery(int wantedTimeoutSeconds, bool useNextHighest);

        /// <summary>
        /// Set timeout-time after which the keypad backlight shall be turned off, when on AC.
        /// </summary>
        DeviceSetState SetKeypadBacklightTimeoutSecondsAC(int wantedTimeoutSeconds, bool useNextHighest);

        /// <summary>
        /// Set timeout-time after which the device shall suspend, when on battery.
        /// </summary>
        DeviceSetState SetSuspendTimeoutSecondsBattery(int wantedTimeoutSeconds, bool useNextHighest);

        /// <summary>
        /// Set timeout-time after which the device shall suspend, when on AC.
        /// </summary>
        DeviceSetState SetSuspendTimeoutSecondsAC(int wantedTimeoutSeconds, bool useNextHighest);

        /// <summary>
        /// Sets the system (local) time.
        /// </summary>
        /// <param name="systemTime">Wanted system time.</param>
        DeviceSetState SetSystemTime(DateTime systemTime);

        /// <summary>
        /// Performs a device soft reset.
        /// </summary>
        void DoSoftReset();

        /// <summary>
        /// Performs a device hard reset.
        /// The hard reset is compareable to removing the power supply and battery from the device.
        /// </summary>
        void DoHardReset();
    }

    /// <summary>
    /// Event arguments class for power events.
    /// </summary>
    public class PowerEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields have public setters, so a handler can change the status or time before later
        /// handlers of the same event see it.
        /// </summary>
        private PowerStatus _powerStatus;
        private DateTime _time;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="powerStatus">The power status.</param>
        /// <param name="time">The time.</param>
        public PowerEventArgs(PowerStatus powerStatus, DateTime time)
        {
            // Time is stored exactly as the caller passes it, with no conversion.
            _powerStatus = powerStatus;
            _time = time;
        }

        /// <summary>
        /// Public access to the power status.
        /// </summary>
        public PowerStatus PowerStatus
        {
            get { return _powerStatus; }
            set { _powerStatus = value; }
        }

        /// <summary>
        /// Public access to the current time.
        /// </summary>
        public DateTime Time
        {
            get { return _time; }
            set { _time = value; }
        }
    }

    /// <summary>
    /// Device2_1 interface.
    /// </summary>
    public interface IDevice2_1 : IDevice2
    {
        /// <summary>
        /// Event for power events.
        /// </summary>
        event EventHandler<PowerEventArgs> PowerEvent;

        /// <summary>
        /// Performs a device shutdown.
        /// </summary>
        void DoPowerOff();

        /// <summary>
        /// Suspends the device.
        /// </summary>
        void DoSuspendDevice();
    }
}
