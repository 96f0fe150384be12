/*
 * Runs a scheduled background sync as an Android job. OnCreate sets up SQLite and a
 * ScheduledJobService rooted at the parent of the external "log" files folder. OnStartJob goes
 * ahead only when no Xamarin.Forms application is running in the process. It initialises Forms and
 * services, shows a progress notification, runs the sync on a worker task with a file logger, then
 * updates the same notification with the result and calls JobFinished. OnStopJob cancels the
 * running sync.
 */
namespace pelsalin
{
    using Android.App;
    using Android.App.Job;
    using Android.OS;
    using daldelor.HAL;
    using daldelor.Logging;
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    /// <summary>
    /// The BIND_JOB_SERVICE permission means only the system job scheduler can bind to this
    /// service.
    /// </summary>
    [Service(
        Permission = "android.permission.BIND_JOB_SERVICE", 
        Enabled = true, Exported = true
     )]
    public class ProfiShopSyncJobService : JobService
    {
        public const string CN = "SyncService";

        private ScheduledJobService _service = null;

        public override void OnCreate()
        {
            base.OnCreate();
            // Initialises the SQLitePCL native provider before the sync service is created.
            SQLitePCL.Batteries_V2.Init();

            // init ScheduledJob on the app's files folder (as MainActivity.Init finds it)
            _service = new ScheduledJobService(Android.App.Application.Context.GetExternalFilesDir("log").Parent);
        }

        public override void OnDestroy()
        {
            onLog(LogLevel.Information, "OnDestroy", ProfiShopSyncJobService.CN);

            base.OnDestroy();
        }

        public override bool OnStartJob(JobParameters jp)
        {
            string loc = "SyncService.OnStartJob()";
            // The value is read from the job's extras; if the key is missing it is null and shows
            // as empty text in the title and the log.
            string timestamp = jp.Extras.GetString("Timestamp");

            // A non-null Application.Current means the app is already running in this process, so
            // the job skips its work.
            if (Xamarin.Forms.Application.Current == null)
            {   
                // init Xamarin.Forms plattform
                Xamarin.Forms.Forms.Init(this, null);
                DependencyService.Register<INotifyHelper, NotifyHelper>();
                DependencyService.RegisterSingleton<IAutoWakeupAlarm_2>(new AutowakeupAlarm());
            }
            else
            {
                // profiShop App is running => nothing todo
                onLog(LogLevel.Warning, $"OnStartJob: JobId={jp.JobId} {timestamp} profiShop app is running => nothing todo", loc);
                // Returning false tells the scheduler that no work is pending, so JobFinished is
                // not called on this path.
                return false;
            }
           
            var notifyHelper = DependencyService.Get<INotifyHelper>();
            // Id 84 is reused for the final update below, so the result replaces this progress
            // notification instead of adding a second one.
            var notification = new Notification()
            {
                Id = 84,
                Titel = $"{pelsalin.Properties.Resources.titel_DownloadConfig} {timestamp}",
                Text = DateTime.Now.ToShortTimeString(),
                ProgressIndeterminate = true,
                Progress = 0,
                ProgressMax = 0
            };
            notifyHelper.BuildAndNotify(notification);

            // The sync runs on a worker task because OnStartJob is called on the main thread and
            // must return quickly.
            Task.Factory.StartNew(() =>
            {
                Thread.CurrentThread.Name = ProfiShopSyncJobService.CN;
                // Registered inside the worker so that logging from the sync is written to files
                // in the external log folder.
                DependencyService.RegisterSingleton<ILogger>(
                    new FileLogger(
                        Path.Combine(Android.App.Application.Context.GetExternalFilesDir("log").Path, "profiShop_{0}.log"),
                        1048576,
                        10
                    )
                );
                this._service.Run();
            })
            .ContinueWith(task =>
            {
                Thread.CurrentThread.Name = ProfiShopSyncJobService.CN;

                // The continuation runs whether Run finished or threw; an exception is only
                // logged, and the notification is still updated.
                if (task.Exception != null)
                {
                    Log.OnLog(LogLevel.Warning, task.Exception, loc);
                }

                // Example: if the service reports success, the text is the finished text, a dash
                // and the current time; otherwise it is the cancelled text and the time. Setting
                // indeterminate to false with max 0 removes the bar.
                notification.Text = $"{(_service.ISsuccessfullyCompleted ? pelsalin.Properties.Resources.txt_finished_at + " - " : pelsalin.Properties.Resources.txt_cancelled_at)} {DateTime.Now.ToShortTimeString()}";
                notification.ProgressIndeterminate = false;
                notifyHelper.BuildAndNotify(notification);

                // service must in every case call JobFinished
                this.JobFinished(jp, false);
                return;
            });

            // True tells the scheduler that work continues on another thread until JobFinished is
            // called.
            return true;
        }

        public override bool OnStopJob(JobParameters jp)
        {
            string loc = ProfiShopSyncJobService.CN;
            // Asks the running sync to stop when the system ends the job early.
            this._service.Cancel();

            onLog(LogLevel.Information, $"OnStopJob: JobId={jp.JobId}", loc);

            // False asks the scheduler not to reschedule the stopped job.
            return false;
        }

        /// <summary>
        /// Wraps Log.OnLog so that a failure in logging goes to the Android system log instead of
        /// escaping a lifecycle callback.
        /// </summary>
        private void onLog(LogLevel logLevel, string message, string callsite = null)
        {
            try
            {
                Log.OnLog(logLevel, message, callsite);
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(ProfiShopSyncJobService.CN, ex.Message);
            }
        }
    }
}
