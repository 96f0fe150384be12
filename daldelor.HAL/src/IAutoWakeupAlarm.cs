using System;
using System.Linq;
using Calletia.Aux;
using daldelor.Logging;

namespace daldelor.HAL
{
    /// <summary>
    /// checks all available power status systems independent from underlying WinCE version.
    /// </summary>
    [Obsolete("Use IAutoWakeupAlarm_2", true)]
    public interface IAutoWakeupAlarm : IBaseHardwareDescription_2, IBaseHardwareDescription
    {
        /// <summary>
        /// was am alarm set?
        /// </summary>
        bool Activated { get; }

        /// <summary>
        /// Activates the Auto Wakeup Alarm
        /// </summary>
        /// <returns>returns true if successful</returns>
        bool Activate();
        /// <summary>
        /// Deactivates the Auto Wakeup Alarm
        /// </summary>
        /// <returns>returns true if successful</returns>
        bool Deactivate();
        /// <summary>
        /// initialize this object
        /// </summary>
        /// <param name="logger">the logger to use</param>
        /// <returns>true if success</returns>
        bool Init(ILogger logger);
        /// <summary>
        /// deinitialize this object
        /// </summary>
        /// <returns>true if success</returns>
        bool DeInit();
        /// <summary>
        /// clear an alarm
        /// <remarks>fires an AlarmReceived event</remarks>
        /// <remarks>fires an ErrorReceived event</remarks>
        /// </summary>
        void ClearAlarm();
        /// <summary>
        /// set an alarm the next ... possible timepoint
        /// </summary>
        /// <param name="month">month</param>
        /// <param name="day">day</param>
        /// <param name="hour">hour</param>
        /// <param name="minute">minute</param>
        /// <returns></returns>
        bool SetAlarm(int month, int day, int hour, int minute);
        /// <summary>
        /// set an alarm the next ... possible timepoint
        /// </summary>
        /// <param name="dayOfWeek">day</param>
        /// <param name="hour">hour</param>
        /// <param name="minute">minute</param>
        /// <returns></returns>
        bool SetAlarm(int dayOfWeek, int hour, int minute);
        /// <summary>
        /// set an alarm the day.
        /// </summary>
        /// <param name="hour">hour</param>
        /// <param name="minute">minute</param>
        /// <returns>true if success</returns>
        bool SetAlarm(int hour, int minute);

        /// <summary>
        /// is an alarm clock event available?
        /// </summary>
        /// <returns>true if available</returns>
        bool IsAlarm();
    }// eoin
}
