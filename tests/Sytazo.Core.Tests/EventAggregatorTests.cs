/*
 * Checks that EventAggregator and ConcurrentEventAggregator deliver to handlers subscribed by
 * string key or by EventArgs type, and that they stop delivering after unsubscribing. The calls
 * list records each delivery in order, with the sender passed to Publish.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Sytazo.Core.Tests
{
    public class EventAggregatorTests
    {
        private class NamedEventArgs : EventArgs
        {
        }

        [Fact]
        public void PublishReachesTheSubscribersOfAKeyOrType()
        {
            var hub = new EventAggregator();
            var calls = new List<string>();
            EventHandler<NamedEventArgs> typed = (s, e) => calls.Add("typed " + s);
            // One handler is keyed by name and one by argument type, so each Publish below reaches
            // exactly one of them.
            hub.Subscribe("saved", (s, e) => calls.Add("key " + s));
            hub.Subscribe(typed);

            hub.Publish("me", "saved");
            hub.Publish("me", new NamedEventArgs());
            // After this, the typed Publish reaches no one, and publishing a key that has no
            // subscribers does nothing and does not throw.
            hub.Unsubscribe(typed);
            hub.Publish(new NamedEventArgs());
            hub.Publish("unknown");

            // Each handler ran once, in publish order, and got "me" as the sender.
            Assert.Equal(new[] { "key me", "typed me" }, calls);
        }

        [Fact]
        public void ConcurrentAggregatorDeliversTheSameWay()
        {
            var hub = new ConcurrentEventAggregator();
            var calls = new List<string>();
            hub.Subscribe<NamedEventArgs>((s, e) => calls.Add("typed " + s));
            hub.Subscribe("saved", (s, e) => calls.Add("key " + s));

            hub.Publish("me", new NamedEventArgs());
            // UnsubscribeAll removes every handler of the key, so publishing "saved" afterwards
            // reaches none.
            hub.UnsubscribeAll("saved");
            hub.Publish("saved");

            Assert.Equal(new[] { "typed me" }, calls);
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so this counter starts at zero in every test.
        /// </summary>
        private int _calls;

        private void Count(object sender, EventArgs e) => _calls++;

        [Fact]
        public void ConcurrentAggregatorUnsubscribesAHandlerTakingBaseArgs()
        {
            var hub = new ConcurrentEventAggregator();
            // Count takes a plain EventArgs but is stored as an EventHandler of NamedEventArgs.
            // Unsubscribe has to remove it through that same delegate.
            EventHandler<NamedEventArgs> handler = Count;
            hub.Subscribe(handler);
            hub.Subscribe("saved", Count);

            hub.Unsubscribe(handler);
            hub.Unsubscribe("saved", Count);
            hub.Publish(new NamedEventArgs());
            hub.Publish("saved");

            Assert.Equal(0, _calls);
        }
    }
}
