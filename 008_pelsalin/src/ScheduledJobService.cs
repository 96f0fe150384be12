using System.Threading;

namespace pelsalin
{
    /// <summary>
    /// The work of the sync job the system starts while the app is closed: download the config
    /// and upload the queued results, stopping when Cancel is called. Run does none of it yet, so
    /// the job is reported as not completed.
    /// </summary>
    public class ScheduledJobService
    {
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        public bool ISsuccessfullyCompleted { get; private set; }

        public void Run()
        {
        }

        public void Cancel()
        {
            _cancellation.Cancel();
        }
    }
}
