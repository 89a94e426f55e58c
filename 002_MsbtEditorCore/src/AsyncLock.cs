/*
 * Serializes async work: each LockAsync call takes a single-slot semaphore, awaits the delegate
 * and then frees the slot, so only one delegate runs at a time across all callers of one instance.
 */
namespace MsbtEditor.Core;

public sealed class AsyncLock : IDisposable
{
    private readonly SemaphoreSlim _lock = new(1, 1);

    public async Task LockAsync(Func<Task> work)
    {
        var isTaken = false;
        try
        {
            do
            {
                try
                {
                }
                finally
                {
                    // Waits in one-second slices and retries until the slot is taken; isTaken
                    // records whether the finally block below owes a release.
                    isTaken = await _lock.WaitAsync(TimeSpan.FromSeconds(1));
                }
            } while (!isTaken);

            await work();
        }
        finally
        {
            // Released only when acquired, so an exception from work still frees the slot and a
            // failed wait never over-releases.
            if (isTaken)
            {
                _lock.Release();
            }
        }
    }

    public async Task<T> LockAsync<T>(Func<Task<T>> work)
    {
        var isTaken = false;
        try
        {
            do
            {
                try
                {
                }
                finally
                {
                    isTaken = await _lock.WaitAsync(TimeSpan.FromSeconds(1));
                }
            } while (!isTaken);

            // Awaited inside the try so the slot stays held until the returned task has finished.
            return await work();
        }
        finally
        {
            if (isTaken)
            {
                _lock.Release();
            }
        }
    }

    public void Dispose()
    {
        // Disposing while a caller still waits or holds the slot makes its later semaphore calls
        // throw ObjectDisposedException.
        _lock.Dispose();
    }
}
