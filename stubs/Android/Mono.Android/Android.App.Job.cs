// Stand-in for android.app.job (Xamarin.Android binding): JobScheduler, JobInfo, JobService, JobParameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Android.App.Job
{
    public enum NetworkType
    {
        Any = 1
    }

    public sealed class JobInfo
    {
        private JobInfo() { }

        public int Id { get; private set; }
        public ComponentName Service { get; private set; }
        public long MinLatencyMillis { get; private set; }
        public bool IsPersisted { get; private set; }
        public PersistableBundle Extras { get; private set; }

        /// <summary>
        /// Stand-in only: when the job becomes due (set by Schedule: then plus the minimum
        /// latency).
        /// </summary>
        internal DateTime Due { get; set; }

        public sealed class Builder
        {
            private readonly JobInfo _job = new JobInfo();

            public Builder(int jobId, ComponentName jobService)
            {
                _job.Id = jobId;
                _job.Service = jobService;
            }

            /// <summary>
            /// This stub ignores the network, battery and charging constraints, so a job becomes
            /// due on its minimum latency alone; Android holds a job back until its constraints are
            /// met.
            /// </summary>
            public Builder SetRequiredNetworkType(NetworkType networkType) => this;

            public Builder SetRequiresBatteryNotLow(bool batteryNotLow) => this;

            public Builder SetRequiresCharging(bool requiresCharging) => this;

            public Builder SetMinimumLatency(long minLatencyMillis)
            {
                _job.MinLatencyMillis = minLatencyMillis;
                return this;
            }

            public Builder SetPersisted(bool isPersisted)
            {
                _job.IsPersisted = isPersisted;
                return this;
            }

            public Builder SetExtras(PersistableBundle extras)
            {
                _job.Extras = extras;
                return this;
            }

            /// <summary>
            /// Build hands out the builder's single JobInfo without the checks Android makes
            /// (Android throws for a job with no constraints), so later setter calls still change
            /// the built job.
            /// </summary>
            public JobInfo Build() => _job;
        }
    }

    /// <summary>
    /// Keeps the scheduled jobs by id (a job with the same id replaces the earlier one) in
    /// system/jobs under the device root, with their due time and extras, so they outlast the
    /// app's process; Android.StandIn.Jobs runs the due ones.
    /// </summary>
    public sealed class JobScheduler
    {
        public const int ResultSuccess = 1;

        private JobScheduler() { }

        internal static JobScheduler Instance { get; } = new JobScheduler();

        private static string FilePath
        {
            get { return Device.PathOf("system/jobs"); }
        }

        public IList<JobInfo> AllPendingJobs
        {
            get
            {
                if (!File.Exists(FilePath))
                    return new List<JobInfo>();
                return JsonSerializer.Deserialize<List<StoredJob>>(File.ReadAllText(FilePath)).Select(j => j.ToJob()).ToList();
            }
        }

        public int Schedule(JobInfo job)
        {
            job.Due = DateTime.Now.AddMilliseconds(job.MinLatencyMillis);
            save(AllPendingJobs.Where(j => j.Id != job.Id).Append(job));
            return ResultSuccess;
        }

        /// <summary>
        /// Stand-in only: the job has run (there are no periodic jobs), so it is no longer pending.
        /// </summary>
        internal void Remove(int jobId)
        {
            save(AllPendingJobs.Where(j => j.Id != jobId));
        }

        private static void save(IEnumerable<JobInfo> jobs)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(jobs.Select(j => new StoredJob
            {
                Id = j.Id,
                Package = j.Service.PackageName,
                Service = j.Service.ClassName,
                MinLatencyMillis = j.MinLatencyMillis,
                Persisted = j.IsPersisted,
                Due = j.Due,
                Extras = j.Extras?.Strings
            })));
        }

        private sealed class StoredJob
        {
            public int Id { get; set; }
            public string Package { get; set; }
            public string Service { get; set; }
            public long MinLatencyMillis { get; set; }
            public bool Persisted { get; set; }
            public DateTime Due { get; set; }
            public Dictionary<string, string> Extras { get; set; }

            public JobInfo ToJob()
            {
                var extras = new PersistableBundle();
                foreach (var extra in Extras ?? new Dictionary<string, string>())
                    extras.PutString(extra.Key, extra.Value);
                JobInfo job = new JobInfo.Builder(Id, new ComponentName(Package, Service))
                    .SetMinimumLatency(MinLatencyMillis).SetPersisted(Persisted).SetExtras(extras).Build();
                job.Due = Due;
                return job;
            }
        }
    }

    public sealed class JobParameters
    {
        public JobParameters(JobInfo job)
        {
            JobId = job.Id;
            Extras = job.Extras;
        }

        public int JobId { get; }

        public PersistableBundle Extras { get; }
    }

    public abstract class JobService : Service
    {
        public abstract bool OnStartJob(JobParameters @params);

        public abstract bool OnStopJob(JobParameters @params);

        /// <summary>
        /// Stand-in only: set when the service called JobFinished.
        /// </summary>
        internal ManualResetEventSlim Finished { get; } = new ManualResetEventSlim();

        /// <summary>
        /// wantsReschedule is ignored here and the job is only marked finished, while Android
        /// reschedules the job when it is true.
        /// </summary>
        public void JobFinished(JobParameters @params, bool wantsReschedule)
        {
            Finished.Set();
        }
    }
}
