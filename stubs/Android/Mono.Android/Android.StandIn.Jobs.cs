// Stand-in only (no Android counterpart): the system's side of JobScheduler, listing the scheduled jobs and running the due ones.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App.Job;
using Android.OS;

namespace Android.StandIn
{
    public static class Jobs
    {
        /// <summary>
        /// Android stops a job that has run this long (OnStopJob).
        /// </summary>
        private static readonly TimeSpan Limit = TimeSpan.FromMinutes(10);

        /// <summary>
        /// The scheduled jobs, one line each: id, service, due time and extras.
        /// </summary>
        public static IEnumerable<string> List()
        {
            return JobScheduler.Instance.AllPendingJobs.Select(j => "job " + j.Id + " " + j.Service.ClassName + " due "
                + j.Due.ToString("yyyy-MM-dd HH:mm:ss") + string.Concat(j.Extras.Strings.Select(e => " " + e.Key + "=" + e.Value)));
        }

        /// <summary>
        /// Runs the jobs due by until one after the other on the main looper (the app's process
        /// must be running): creates the job's service (the class of that name in app), calls
        /// OnCreate and OnStartJob; when that answers true the job goes on until the service calls
        /// JobFinished (or Android stops it after Limit: OnStopJob); then OnDestroy. A job that ran
        /// is no longer pending (there are no periodic jobs). Its start and end are told to the
        /// user (Device.Notices).
        /// </summary>
        public static void RunDue(DateTime until, Assembly app)
        {
            foreach (JobInfo job in JobScheduler.Instance.AllPendingJobs.Where(j => j.Due <= until))
            {
                JobScheduler.Instance.Remove(job.Id);
                Device.Notices.Enqueue("job " + job.Id + " started: " + job.Service.ClassName);
                var service = (JobService)Activator.CreateInstance(app.GetType(job.Service.ClassName, true));
                var parameters = new JobParameters(job);
                bool goesOn = false;
                onMain(() =>
                {
                    service.OnCreate();
                    goesOn = service.OnStartJob(parameters);
                });
                bool stopped = goesOn && !service.Finished.Wait(Limit);
                if (stopped)
                    onMain(() => service.OnStopJob(parameters));
                onMain(service.OnDestroy);
                Device.Notices.Enqueue("job " + job.Id + (stopped ? " stopped" : " finished"));
            }
        }

        private static void onMain(Action action)
        {
            var done = new ManualResetEventSlim();
            if (new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    done.Set();
                }
            }))
                done.Wait();
        }
    }
}
