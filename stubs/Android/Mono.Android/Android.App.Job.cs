// Stand-in for android.app.job (Xamarin.Android binding): JobScheduler, JobInfo, JobService, JobParameters.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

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

        public sealed class Builder
        {
            private readonly JobInfo _job = new JobInfo();

            public Builder(int jobId, ComponentName jobService)
            {
                _job.Id = jobId;
                _job.Service = jobService;
            }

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

            public JobInfo Build() => _job;
        }
    }

    /// <summary>
    /// Keeps the scheduled jobs by id (a job with the same id replaces the earlier one). Running a
    /// due job is not done yet.
    /// </summary>
    public sealed class JobScheduler
    {
        public const int ResultSuccess = 1;

        private JobScheduler() { }

        internal static JobScheduler Instance { get; } = new JobScheduler();

        /// <summary>
        /// The scheduled jobs by id.
        /// </summary>
        internal Dictionary<int, JobInfo> Pending { get; } = new Dictionary<int, JobInfo>();

        public int Schedule(JobInfo job)
        {
            Pending[job.Id] = job;
            return ResultSuccess;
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

        public void JobFinished(JobParameters @params, bool wantsReschedule)
        {
        }
    }
}
