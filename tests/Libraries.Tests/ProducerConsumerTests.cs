/*
 * Checks ProducerConsumer. Items enqueued after Start must be handed in order to the registered
 * consumer action on a worker thread named after the queue. Start without any consumer action must
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using daldelor;
using Xunit;

namespace Libraries.Tests
{
    public class ProducerConsumerTests
    {
        [Fact]
        public void ItemsAreHandledInOrderOnTheNamedWorker()
        {
            var seen = new List<string>();
            var items = new List<SynchronizedProducerConsumerItem>();
            using (var pc = new ProducerConsumer<SynchronizedProducerConsumerItem>("worker", null))
            {
                pc.AddConsumerAction(i =>
                {
                    // The thread name and the owner passed to the item's constructor are recorded
                    // together. This proves both which thread handled the item and in what order.
                    seen.Add(Thread.CurrentThread.Name + i.Owner);
                    // This releases the item's wait handle; without it, WaitOne below would time
                    // out.
                    i.SignalFinished();
                });
                pc.Start();
                for (int n = 1; n <= 3; n++)
                {
                    var item = new SynchronizedProducerConsumerItem(n, null);
                    items.Add(item);
                    pc.Enqueue(item);
                }
                // Items are handled in order, so once the third has signalled, the first two are
                // done. Only then does disposing the queue leave seen complete.
                Assert.True(items[2].WaitOne(5000, false));
            }

            Assert.Equal(new[] { "worker1", "worker2", "worker3" }, seen);
        }

        [Fact]
        public void StartWithoutConsumerThrows()
        {
            var pc = new ProducerConsumer<SynchronizedProducerConsumerItem>("idle", null);
            // The test expects NullReferenceException, not an argument exception, when no action
            // was added.
            Assert.Throws<NullReferenceException>(() => pc.Start());
        }
    }
}
