using System.Collections.Generic;
using BrataRen.Framework.Core.EventSystem;
using Xunit;

namespace MergeDragons.Tests
{
    public class EventDispatcherTests
    {
        [Fact]
        public void DispatchDeliversThePayloadToEveryListenerOfTheType()
        {
            var received = new List<object>();
            EventDispatcher.AddEventListener("test-deliver", (type, payload) => received.Add(payload["coins"]));
            EventDispatcher.AddEventListener("test-deliver", (type, payload) => received.Add(type));
            EventDispatcher.AddEventListener("test-other", (type, payload) => received.Add("wrong"));

            EventDispatcher.DispatchEvent("test-deliver", new Dictionary<string, object> { { "coins", 5 } });

            Assert.Equal(2, received.Count);
            Assert.Contains(5, received);
            Assert.Contains("test-deliver", received);
        }

        [Fact]
        public void OnceListenerIsRemovedAfterItsFirstDispatchAndRemovedListenersHearNothing()
        {
            int once = 0, removed = 0;
            EventDispatcher.AddEventListener("test-once", (t, p) => once++, true);
            string listenerRef = EventDispatcher.AddEventListener("test-once", (t, p) => removed++);
            EventDispatcher.RemoveEventListener("test-once", listenerRef);

            EventDispatcher.DispatchEvent("test-once");
            EventDispatcher.DispatchEvent("test-once");

            Assert.Equal(1, once);
            Assert.Equal(0, removed);
            Assert.Equal(0, EventDispatcher.EventListenerCountByType("test-once"));
        }
    }
}
