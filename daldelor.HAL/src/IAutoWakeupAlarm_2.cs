using System;
using System.Linq;
using Calletia.Aux;
using daldelor.Logging;

namespace daldelor.HAL
{
    /// <summary>
    /// checks all available power status systems independent from underlying WinCE version.
    /// </summary>
    public interface IAutoWakeupAlarm_2 : IBaseHardwareDescription_2, IBaseHardwareDescription
    {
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
        /// <param name="dateTime">the point in time for the next alarm</param>
        /// <returns>true if success</returns>
        bool SetAlarm(DateTime dateTime);

        /// <summary>
        /// is an alarm clock event available?
        /// </summary>
        /// <returns>true if available</returns>
        bool IsAlarm();
    }// eoin
}
