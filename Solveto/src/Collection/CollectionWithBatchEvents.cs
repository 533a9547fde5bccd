/*
 * Extends the change-notifying collection so that notifications raised between BeginBatch and
 * EndBatch are held back and delivered once the outermost EndBatch runs. Calls nest through a
 * counter. While the counter is above zero, OnChanged stores at most one pending event, and a
 * second change collapses the pending event into a single RefreshAll.
 */
using System;

namespace Solveto.Collection
{
    [Serializable]
    public class CollectionWithBatchEvents<T> : CollectionWithEvents<T>
    {
        [NonSerialized]
        private int _BatchLevel;
        [NonSerialized]
        private CollectionChangeEventArgs<T> _EventArgs;

        public bool IsInBatchEvents
        {
            get { return _BatchLevel > 0; }
        }

        public void BeginBatch()
        {
            _BatchLevel++;
        }

        public void EndBatch()
        {
            // Extra EndBatch calls reset the level to zero and report a failure instead of firing.
            // Only the call that takes the level from 1 to 0 flushes the queue.
            if (--_BatchLevel < 0)
            {
                _BatchLevel = 0;
                Logging.Fail("Too many EndBatch");
            } else
            {
                if (_BatchLevel == 0)
                {
                    FireBatchQueuedEvents();
                }
            }
        }

        protected virtual void FireBatchQueuedEvents()
        {
            Logging.Assert(!this.IsInBatchEvents, "IsInBatchEvents");
            CollectionChangeEventArgs<T> pendingEvent = _EventArgs;
            if (pendingEvent != null)
            {
                // The slot is cleared before OnChanged so the flushed event is not left pending.
                // The level is zero here, so the call goes straight to the base handlers.
                _EventArgs = null;
                OnChanged(pendingEvent);
            }
        }

        protected override void OnChanged(CollectionChangeEventArgs<T> e)
        {
            if (IsInBatchEvents)
            {
                if (_EventArgs != null)
                {
                    // Two changes in one batch can't be described by a single add or remove event,
                    // so the pending event is widened. For example, two inserts during a batch
                    // yield one RefreshAll at EndBatch.
                    _EventArgs = CollectionChangeEventArgs<T>.RefreshAll;
                } else
                {
                    _EventArgs = e;
                }
                return;
            }
            base.OnChanged(e);
        }
    }
}
