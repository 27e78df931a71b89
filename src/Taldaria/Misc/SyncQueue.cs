/*
 * Blocking queue: Enqueue adds under a lock on the inner queue and wakes one waiter; Dequeue waits
 * on that lock, with no timeout, until an item is there.
 */
using System.Collections;
using System.Threading;

namespace Taldaria.Misc
{
    /// <summary>
    /// Thread-safe queue; Dequeue waits until an item comes.
    /// </summary>
    public class SyncQueue
    {
        private readonly Queue _queue = new Queue();

        public void Enqueue(object obj)
        {
            lock (_queue)
            {
                _queue.Enqueue(obj);
                Monitor.Pulse(_queue);
            }
        }

        public object Dequeue()
        {
            lock (_queue)
            {
                // This is a loop because a woken thread may find the item already taken by
                // another.
                while (_queue.Count == 0)
                {
                    Monitor.Wait(_queue);
                }
                return _queue.Dequeue();
            }
        }
    }
}
