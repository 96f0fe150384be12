/*
 * Implements the wake-up alarm interface by scheduling a persisted JobScheduler job for
 * ProfiShopSyncJobService. SetAlarm turns the time left until the requested moment into the job's
 * minimum latency and attaches that moment as text. The other interface members return fixed
 * values or do nothing. Init only stores the logger that onLog writes to.
 */
using System;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Nfc;
using Android.OS;
using Android.Runtime;
using daldelor;
using daldelor.HAL;
using daldelor.Logging;
using Java.Lang;
using static Android.Provider.Settings;


namespace pelsalin
{
    public class AutowakeupAlarm : IAutoWakeupAlarm_2
    {
        public const string CN = "AutowakeupAlarm";

        #region interface AutoWakeupAlarm

        public bool Activated => true;
        public string Name => CN;
        public string Description => CN;
        public System.Version HardwareVersion => new System.Version();
        public System.Version FirmwareVersion => new System.Version();
        public System.Version InterfaceVersion => new System.Version();
        public System.Version AssemblyVersion => new System.Version();
        #endregion //interface AutoWakeupAlarm


        /// <summary>
        /// Fixed job id: scheduling again under the same id replaces the job already pending, so at
        /// most one wake-up job exists at a time.
        /// </summary>
        private const int _jobId = 144;

        #region interface AutoWakeupAlarm

        public bool Init(ILogger logger)
        {
            Logger = logger;
            return true;
        }

        public bool DeInit()
        {
            return true;
        }

        public bool SetAlarm(DateTime dt)
        {
            var callsite = "AutowakeupAlarm.SetAlarm()";

            // Measured against local time; e.g. dt 30 minutes ahead gives a span of 1,800,000 ms,
            // used below as the minimum latency.
            TimeSpan ts = (dt - DateTime.Now);
            onLog(LogLevel.Critical, $"jobId={_jobId} {dt} {ts}", callsite);

            try
            {
                // The Java class name of the job service is resolved from its .NET type, so the
                // component points at the registered Android class.
                ComponentName jobService = new ComponentName(Android.App.Application.Context, Class.FromType(typeof(ProfiShopSyncJobService)).Name);

                JobScheduler jobScheduler = (JobScheduler)Android.App.Application.Context.GetSystemService(Context.JobSchedulerService);

                PersistableBundle bundle = new PersistableBundle();
                // Target time is attached as short date and time text under the key Timestamp.
                bundle.PutString("Timestamp", $"{dt.ToShortDateString()} {dt.ToShortTimeString()}");

                JobInfo.Builder builder = new JobInfo.Builder(_jobId, jobService);
                builder.SetRequiredNetworkType(NetworkType.Any);
                // The battery-not-low constraint exists only from API 26 (O); older versions only
                // state that charging is not required.
                if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
                    builder.SetRequiresBatteryNotLow(true);
                else
                    builder.SetRequiresCharging(false);
                builder.SetMinimumLatency((long)ts.TotalMilliseconds);
                // Persisted jobs survive a device reboot, which requires the app to hold the
                // RECEIVE_BOOT_COMPLETED permission.
                builder.SetPersisted(true);
                builder.SetExtras(bundle);
                int ret = jobScheduler.Schedule(builder.Build());
                onLog(LogLevel.Critical, $"jobId={_jobId} {dt} {ts} ret = {ret}", callsite);

                // Schedule returns 1 on success and 0 on failure, so any non-zero value counts as
                // set.
                return ret != 0;

            }
            catch (System.Exception ex)
            {
                // Any exception while building or scheduling the job is logged, and the method
                // returns false.
                onLog(LogLevel.Error, ex.Message, callsite);
            }

            return false;
        }

        public bool IsAlarm()
        {
            // The scheduler is not queried, so the result is always false.
            return false;
        }

        public void ClearAlarm()
        {
        }

        #endregion //interface Autowakeup
        #region logging

        public ILogger Logger { get; set; }

        void onLog(LogLevel logLevel, string message, string callsite)
        {
            // Nothing is written while no logger has been set through Init or the property.
            Logger?.Write(logLevel, message, callsite);
        }

        // for dispose-pattern
        public void Dispose()
        {
        }

        #endregion //logging
    }
}
