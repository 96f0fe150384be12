/*
 * Pairs an action and its owner with a manual-reset event, so a consumer can run the action and
 * call SignalFinished while a producer blocks in WaitOne. Nothing resets the event, so once
 * signalled every later wait returns true. After Dispose the handle is null, so signalling does
 * nothing and both waits return false.
 */
using System;
using System.Threading;

// <summary>
// Simple framework to transfer functions between one producer and one consumer
// </summary>
namespace daldelor {
	public class SynchronizedProducerConsumerItem : IDisposable {

		private ManualResetEvent _finishedEventHandle;
		public object Owner {
			get;
			set;
		}
		public Action<SynchronizedProducerConsumerItem> Action {
			get;
			set;
		}

		public SynchronizedProducerConsumerItem(object owner, Action<SynchronizedProducerConsumerItem> action) : this() {
			Owner = owner;
			Action = action;
		}

		~SynchronizedProducerConsumerItem() {
			Dispose();
		}

		public SynchronizedProducerConsumerItem() {
			_finishedEventHandle = new ManualResetEvent(false);
		}

		public void SignalFinished() {
			if(_finishedEventHandle != null) {
				_finishedEventHandle.Set();
			}
		}

		/// <summary>
		/// Returns false if the timeout elapses before SignalFinished is called.
		/// </summary>
		public bool WaitOne(int millisecondsTimeout, bool exitContext) {
			return _finishedEventHandle != null && _finishedEventHandle.WaitOne(millisecondsTimeout, exitContext);
		}

		public bool WaitOne() {
			return _finishedEventHandle != null && _finishedEventHandle.WaitOne();
		}

		public void Dispose() {
			// Errors from Close are ignored, and the fields are cleared whether or not Close
			// throws.
			var fSnapshot = _finishedEventHandle;
			if(fSnapshot != null) {
				try {
					fSnapshot.Close();
				}
				catch {
				}
			}
			_finishedEventHandle = null;
			Owner = null;
			Action = null;
		}
	}
}
