namespace daldelor.HAL
{
    /// <summary>
    /// determines the brightness of the backlight
    /// </summary>
    public enum BACKLIGHT_BRIGHTNESS
    {
        /// <summary>
        /// unknown state
        /// </summary>
        UNKNOWN = 0,
        /// <summary>
        /// backlight off
        /// </summary>
        OFF = 1,
        /// <summary>
        /// backlight at low brightness, above 30%
        /// </summary>
        LOW = 2,
        /// <summary>
        /// backlight at middle brightness, above 60%
        /// </summary>
        MIDDLE = 3,
        /// <summary>
        /// maximum bachlight brightness
        /// </summary>
        HIGH = 4,

    } //EOE
}
