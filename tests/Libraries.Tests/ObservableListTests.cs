/*
 * Checks that ObservableList raises ItemInserted, ItemSet, ItemRemoved and ItemsCleared only after
 * the list has changed. Each handler reads list.Count or the indexer at the moment it runs, so its
 * recorded string shows the state after the change.
 */
using System.Collections.Generic;
using Calletia.Aux;
using Xunit;

namespace Libraries.Tests
{
    public class ObservableListTests
    {
        [Fact]
        public void EveryChangeRaisesItsEventAfterTheListChanged()
        {
            var list = new ObservableList<string>();
            var events = new List<string>();
            // "ins 0a1" means index 0 and item "a", with Count already 1 when the event fires.
            list.ItemInserted += (s, e) => events.Add("ins " + e.Index + e.Item + list.Count);
            list.ItemSet += (s, e) => events.Add("set " + e.Index + e.Item + list[e.Index]);
            list.ItemRemoved += (s, e) => events.Add("rem " + e.Index + list.Count);
            list.ItemsCleared += (s, e) => events.Add("clr " + list.Count);

            list.Add("a");
            // AppendItems raises a separate insert for each item, giving indexes 1 and 2 and
            // counts 2 and 3.
            list.AppendItems(new List<string> { "b", "c" });
            list[1] = "B";
            // "rem 02": the item at index 0 is gone, and Count has dropped from 3 to 2.
            list.RemoveAt(0);
            list.Clear();

            Assert.Equal(new[] { "ins 0a1", "ins 1b2", "ins 2c3", "set 1BB", "rem 02", "clr 0" }, events);
            Assert.Empty(list);
        }
    }
}
