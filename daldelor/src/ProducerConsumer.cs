/*
 * Runs one worker thread that drains a shared queue and passes each item to every registered
 * consumer action, in the order the actions were added. Producers call Enqueue from any thread.
 * The item is added under a lock, and an auto-reset event wakes the worker. At least one action
 * must be added before Start. Dispose queues a null marker and joins the thread, so items queued
 * ahead of the marker are consumed first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using daldelor.Logging;

namespace daldelor
{
    public class ProducerConsumer<T> : IDisposable where T : SynchronizedProducerConsumerItem
    {
		#region logger stuff 

		/// <summary>
		/// Logging is skipped without a logger, and any exception the logger throws is swallowed.
		/// </summary>
		void log(LogLevel lvl, string message, string source)
		{
			if (_logger != null)
			{
				try
				{
					_logger.Write(lvl, message, CN + "." + source);
				}
				catch { }
			}

		}
		private const string CN = "ProducerConsumer";
		#endregion
		private readonly Queue<T> _queue = new Queue<T>();
        private readonly object _queueLocker = new object();
        List<Action<T>> _consumerActions;
        AutoResetEvent _queueWaitHandle = new AutoResetEvent(false);
        string _threadName;
        bool _isDisposed;
        Thread _thread;

		private ILogger _logger;
		public ProducerConsumer(string threadName, ILogger logger)
        {
            _threadName = threadName;
			_logger = logger;
            _consumerActions = new List<Action<T>>();
        }

        public void Start()
        {
            Start(true); //background by default
        }

        public void Start(bool isBackground) //issue with non-foreground threads is that the app will close before this thread can finish any items that might be enqueued
        {
			const string MN = "Start()";
			if (_consumerActions.Count == 0)
                throw new NullReferenceException("consumerActions");

            ThreadStart ts = new ThreadStart(ConsumeItems);

            _thread = new Thread(ts);
            _thread.IsBackground = isBackground;
            _thread.Name = _threadName;
			try
			{
				_thread.Start();
			}
			catch (ThreadAbortException ex)
			{
				log(LogLevel.Debug, ex.Message, MN);
			}
		}

        public void AddConsumerAction(Action<T> consumerAction)
        {
            _consumerActions.Add(consumerAction);
        }

        public void Enqueue(T item)
        {
            lock (_queueLocker)
            {
                _queue.Enqueue(item);
            }

			// The event is auto-reset, so a Set made while the worker is busy stays signalled and
			// the worker's next WaitOne returns at once.
			if (!_queueWaitHandle.Set())
				log(LogLevel.Debug, "Fail!", "Enqueue");
		}

		void ConsumeItems()
        {
			const string MN = "ConsumeItems";

			try
			{
				while (true)
				{
					List<T> batchItems = new List<T>();

					// The whole queue is copied out under the lock, so consumer actions run
					// without holding it and producers can keep enqueuing.
					lock (_queueLocker)
					{
						while (_queue.Count > 0)
						{
							batchItems.Add(_queue.Dequeue());
						}
					}

					foreach (T item in batchItems)
					{
						// A null item is the stop marker. With A, B, null queued, A and B each
						// pass through every action, then the method returns and the finally block
						// logs the stop.
						if (item == null || item.Equals(default(T)))
							return;

						foreach (Action<T> consumerAction in _consumerActions)
							consumerAction(item);
					}

					if (!_queueWaitHandle.WaitOne())
						log(LogLevel.Debug, "Fail!", MN);
				}
			}
			finally
			{
				log(LogLevel.Info, "producer-consumer stopped", MN);
			}
		}

        public void Dispose()
        {
			const string MN = "Dispose()";
			if (_isDisposed)
                return;
            _isDisposed = true;
            
            if (_thread != null)
            {
                try
				{
					Enqueue(default(T));
				}
				catch (Exception ex)
				{
					log(LogLevel.Debug, ex.Message, MN);
				}

				// Join blocks until the worker reaches the null marker, so the handle below is
				// closed only after the worker stops waiting on it.
				_thread.Join();
                _thread = null;
            }

            if (_queueWaitHandle != null)
            {
                _queueWaitHandle.Close();
                _queueWaitHandle = null;
            }

        }
    }
}
