/*
 * Raises a Changed event after each structural change made through the base collection's protected
 * hooks. Inserts and removals report Add or Remove with the index and the item. Clear and replace
 * report RefreshAll. Every path ends in the virtual OnChanged(e), which subclasses can override to
 * intercept or defer notification.
 */
using System;
using System.ComponentModel;

namespace Solveto.Collection
{
    [Serializable]
    public class CollectionWithEvents<T> : CollectionBase<T>
    {
        /// <summary>
        /// Not serialized, so a deserialized collection starts with no subscribers.
        /// </summary>
        [NonSerialized]
        private EventHandler<CollectionChangeEventArgs<T>> _Changed;

        protected override void ClearItems()
        {
            base.ClearItems();
            this.OnRefreshed();
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnChanged(CollectionChangeAction.Add, index, item);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            this.OnRefreshed();
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal because the index no longer refers to it afterwards,
            // and the event reports the removed value.
            T item = this[index];
            base.RemoveItem(index);
            OnChanged(CollectionChangeAction.Remove, index, item);
        }

        public event EventHandler<CollectionChangeEventArgs<T>> Changed
        {
            add { _Changed += value; }
            remove { _Changed -= value; }
        }

        protected void OnChanged(CollectionChangeAction action, int index, T item)
        {
            // With no subscribers, no event args are built and the virtual OnChanged is never
            // reached for adds and removes.
            if (_Changed != null)
            {
                OnChanged(new CollectionChangeEventArgs<T>(action, index, item));
            }
        }

        protected void OnRefreshed()
        {
            this.OnChanged(CollectionChangeEventArgs<T>.RefreshAll);
        }
        protected virtual void OnChanged(CollectionChangeEventArgs<T> e)
        {
            if (_Changed != null)
            {
                _Changed(this, e);
            }
        }

    }
}
