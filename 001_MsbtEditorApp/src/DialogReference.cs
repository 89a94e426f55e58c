/*
 * Each reference wraps a TaskCompletionSource that Close completes, which resumes anyone awaiting
 * WaitForClose. TrySetResult makes every close after the first a no-op for the task.
 */
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal class DialogReference : IDialogReference
{
    private readonly TaskCompletionSource _resultSource = new();

    public void Close()
    {
        _resultSource.TrySetResult();
    }

    /// <summary>
    /// Only completion is signalled here. The given object is not stored anywhere.
    /// </summary>
    public void Close(object result)
    {
        _resultSource.TrySetResult();
    }

    public Task WaitForClose()
    {
        return _resultSource.Task;
    }
}

internal sealed class DialogReference<T> : IDialogReference<T>
{
    private readonly TaskCompletionSource _resultSource = new();

    public T? Result { get; private set; }

    public void Close()
    {
        _resultSource.TrySetResult();
    }

    public void Close(object result)
    {
        // A result of another type leaves Result as it was, and the close still completes.
        if (result is T t) {
            Result = t;
        }

        _resultSource.TrySetResult();
    }

    public void Close(T? result)
    {
        // Result is assigned on every call, so a later Close(x) still replaces it even after the
        // task has already completed.
        Result = result;
        _resultSource.TrySetResult();
    }

    public Task WaitForClose()
    {
        return _resultSource.Task;
    }

    public async Task<T?> WaitForResult()
    {
        await _resultSource.Task;
        return Result;
    }
}
