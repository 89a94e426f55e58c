/*
 * Runs an async delegate to completion on the calling thread by installing a private
 * synchronization context that queues posted work and pumps it in a loop until the delegate
 * finishes. RunSyncCore posts the delegate as the first work item, and the loop on the caller's
 * thread runs it. Each await inside that resumes through Post onto the same queue, so
 * continuations run on the caller's thread. When the delegate ends, a stop item is posted; a
 * captured exception is rethrown from the loop, and the previous context is restored either way.
 */
namespace MsbtEditor.Core;

public static class AsyncHelper
{
    public static void RunSync(Func<Task> task)
    {
        RunSyncCore(task);
    }

    public static T RunSync<T>(Func<Task<T>> task)
    {
        T? result = default;
        // The callback runs only after the await completed, so reading Result here does not block;
        // it copies the value out before the loop stops.
        RunSyncCore(task, t => result = ((Task<T>)t).Result);
        return result!;
    }

    private static void RunSyncCore(Func<Task> task, Action<Task?>? callback = null)
    {
        // Saved so the caller's own context comes back after the loop, even if the loop throws.
        var oldContext = SynchronizationContext.Current;
        var syncContext = new ExclusiveSynchronizationContext();
        SynchronizationContext.SetSynchronizationContext(syncContext);
        // Posted before the loop starts, so the queue already holds this item when
        // BeginMessageLoop first dequeues; the async lambda itself returns at its first await, and
        // later steps come back through Post.
        syncContext.Post(async _ =>
        {
            try
            {
                var t = task();
                await t;
                callback?.Invoke(t);
            }
            catch (Exception ex)
            {
                // Recorded instead of thrown, because an exception escaping this async lambda
                // would not reach the caller; the loop checks this property after each item it
                // runs.
                syncContext.InnerException = ex;
            }
            finally
            {
                // Runs on success and failure alike, so the loop always gets its stop item and the
                // caller is not left waiting.
                syncContext.EndMessageLoop();
            }
        }, null);
        try
        {
            syncContext.BeginMessageLoop();
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(oldContext);
        }
    }

    /// <summary>
    /// Single-threaded queue of callbacks that BeginMessageLoop runs one at a time on the thread
    /// that started the loop.
    /// </summary>
    private class ExclusiveSynchronizationContext : SynchronizationContext
    {
        /// <summary>
        /// Set only by the stop callback, which itself runs inside the loop, so it is written and
        /// read on the loop thread.
        /// </summary>
        private bool _done;

        private readonly AutoResetEvent _workItemsWaiting = new(false);
        private readonly Queue<(SendOrPostCallback, object)> _items = new();

        public Exception? InnerException { get; set; }

        public override void Send(SendOrPostCallback d, object? state)
        {
            // Only queued Post work is pumped; synchronous dispatch is rejected.
            throw new NotSupportedException();
        }

        public override void Post(SendOrPostCallback d, object? state)
        {
            lock (_items)
            {
                _items.Enqueue((d, state!));
            }

            // Set after the item is enqueued, so a loop waiting at WaitOne wakes and finds it.
            _workItemsWaiting.Set();
        }

        public void BeginMessageLoop()
        {
            while (!_done)
            {
                SendOrPostCallback? task = null;
                object? state = null;

                lock (_items)
                {
                    if (_items.TryDequeue(out var tuple))
                    {
                        (task, state) = tuple;
                    }
                }

                if (task != null)
                {
                    task(state);
                    if (InnerException != null)
                    {
                        // Thrown right after the item that recorded the exception, so the loop
                        // exits here and items still queued, including the stop item, are not run.
                        throw new AggregateException("AsyncHelper.RunSync threw an exception.", InnerException);
                    }
                }
                else
                {
                    // Blocks only when the queue is empty; any Post from any thread releases it.
                    _workItemsWaiting.WaitOne();
                }
            }
        }

        public void EndMessageLoop()
        {
            void Callback(object? _)
            {
                _done = true;
            }

            // Stopping is itself a queued item, so work posted before it still runs before the
            // loop ends.
            Post(Callback, null);
        }

        public override SynchronizationContext CreateCopy()
        {
            // Returns this instance so any copy of the context still posts onto the same queue.
            return this;
        }
    }
}
