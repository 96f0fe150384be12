/*
 * Checks EventBroker in both of the modes its constructor flag selects. Handlers are keyed by
 * event argument type, a duplicate subscription counts once, and a handler may unsubscribe while
 * it is being raised. In weak mode a failing handler is dropped, and a method group is kept while
 * its target lives.
 */
using System;
using System.Runtime.CompilerServices;
using Calletia.Aux;
using Xunit;

namespace Libraries.Tests
{
    public class EventBrokerTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SubscribedHandlerGetsItsTypeOnceUntilUnsubscribed(bool weak)
        {
            var broker = new EventBroker(weak);
            int sum = 0;
            EventHandler<GenericEventArg<int>> h = (s, e) => sum += e.Value;
            broker.Subscribe(h);
            // Subscribing the same handler twice still adds 5 only once. The string raise reaches
            // no int handler, and 100 is raised after the unsubscribe.
            broker.Subscribe(h);

            broker.Raise(this, 5);
            broker.Raise(this, "other type");
            broker.Unsubscribe(h);
            broker.Raise(this, 100);

            Assert.Equal(5, sum);
        }

        [Fact]
        public void FailingHandlerThrowsInStrongModeAndIsDroppedInWeakMode()
        {
            int calls = 0;
            EventHandler<GenericEventArg<int>> bad = (s, e) => { calls++; throw new InvalidOperationException(); };

            var strong = new EventBroker(false);
            strong.Subscribe(bad);
            Assert.Throws<InvalidOperationException>(() => strong.Raise(this, 1));

            var weak = new EventBroker(true);
            weak.Subscribe(bad);
            weak.Raise(this, 1);
            weak.Raise(this, 1);

            // Strong mode gives one call and the first weak raise gives one more; the second weak
            // raise finds the handler dropped. KeepAlive rules out collection as the reason.
            Assert.Equal(2, calls);
            GC.KeepAlive(bad);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void HandlerMayUnsubscribeItselfWhileRaised(bool weak)
        {
            var broker = new EventBroker(weak);
            int calls = 0;
            EventHandler<GenericEventArg<int>> once = null;
            once = (s, e) => { calls++; broker.Unsubscribe(once); };
            EventHandler<GenericEventArg<int>> other = (s, e) => calls++;
            broker.Subscribe(once);
            broker.Subscribe(other);

            broker.Raise(this, 1);
            broker.Raise(this, 1);

            // The first raise calls both handlers, bringing calls to 2; the second calls only
            // other, bringing it to 3.
            Assert.Equal(3, calls);
            GC.KeepAlive(other);
        }

        private int _sum;

        private void add(object sender, GenericEventArg<int> e)
        {
            _sum += e.Value;
        }

        /// <summary>
        /// NoInlining keeps the delegate created in subscribeAdd out of the test method's frame.
        /// The raise after GC.Collect then shows whether weak mode kept it alive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void subscribeAdd(EventBroker broker)
        {
            broker.Subscribe<int>(add);
        }

        [Fact]
        public void WeakModeKeepsAMethodGroupWhileItsSubscriberLives()
        {
            var broker = new EventBroker(true);
            subscribeAdd(broker);
            GC.Collect();
            GC.WaitForPendingFinalizers();

            broker.Raise(this, 5);

            Assert.Equal(5, _sum);
        }
    }
}
