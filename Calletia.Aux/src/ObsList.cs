/*
 * Extends Collection<T> so that adding, inserting, replacing, removing and clearing each raise a
 * matching event after the change is made. Each event reports the index and, for inserts and
 * replacements, the item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Calletia.Aux
{
    

    public class ObservableList<T> : Collection<T>
    {

        // Add Clear, which fires all events manually too

        public new void Clear()
        {
            // Hides Collection<T>.Clear and goes straight to ClearItems, so ItemsCleared fires
            // once and no ItemRemoved events are raised.
            ClearItems();
        }

        public event EventHandler ItemsCleared;
        public event ItemInsertedEventHandler<T> ItemInserted;
        public event ItemRemovedEventHandler ItemRemoved;
        /// <summary>
        /// Raised by the indexer setter. It reuses the insert argument type, so handlers get the
        /// index and the new item but not the replaced one.
        /// </summary>
        public event ItemInsertedEventHandler<T> ItemSet;

        public void AppendItems(List<T> items)
        {
            // Each item goes through InsertItem at the current end, so ItemInserted fires once per
            // item with rising indices: with Count 2, appending [a, b] reports 2 and then 3.
            items.ForEach(delegate(T item) { InsertItem(Count, item); });
        }

        protected override void ClearItems()
        {
            // The base change comes first, so handlers see the collection already updated.
            base.ClearItems();
            EventHandler eh = ItemsCleared;
            if (eh != null)
                eh(this, EventArgs.Empty);
        }

        protected override void InsertItem(int index, T item)
        {

            base.InsertItem(index, item);
            // Copied to a local so an unsubscribe between the check and the call cannot leave it
            // null.
            ItemInsertedEventHandler<T> h = ItemInserted;

            if (h != null)
            {
                h(this, new ItemInsertedEventArgs<T>(index, item));
            }
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            ItemRemovedEventHandler h = ItemRemoved;

            if (h != null)
            {
                h(this, new ItemRemovedEventArgs(index));
            }
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            ItemInsertedEventHandler<T> h = ItemSet;

            if (h != null)
            {
                h(this, new ItemInsertedEventArgs<T>(index, item));
            }
        }
    }
}
