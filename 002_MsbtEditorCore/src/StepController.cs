/*
 * Steps through a fixed array of values one position at a time, starting from a default index that
 * Reset returns to. Each successful move raises ValueChanged with the new value; Increment and
 * Decrement stop at the ends, raise nothing there and return the unchanged Current.
 */
namespace MsbtEditor.Core;

public sealed class StepController<T>
{
    private readonly int _defaultIndex;

    public StepController(T[] values, int defaultIndex)
    {
        // defaultIndex must lie in [0, Length), so an empty array always throws here.
        ArgumentOutOfRangeException.ThrowIfLessThan(defaultIndex, 0);
        ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(defaultIndex, values.Length);

        _defaultIndex = defaultIndex;

        Values = values;
        CurrentIndex = defaultIndex;
        Current = values[defaultIndex];
    }

    public event EventHandler<T>? ValueChanged;

    public IReadOnlyList<T> Values { get; }
    public int CurrentIndex { get; private set; }
    public T Current { get; private set; }

    /// <summary>
    /// True while a next element exists, e.g. false at index 2 of a three-value array.
    /// </summary>
    public bool CanIncrement => CurrentIndex + 1 < Values.Count;
    public bool CanDecrement => CurrentIndex > 0;

    public T Increment()
    {
        var nextIndex = CurrentIndex + 1;
        if (nextIndex < Values.Count)
        {
            var newValue = Values[nextIndex];
            CurrentIndex = nextIndex;
            Current = newValue;

            // Raised after CurrentIndex and Current are updated, so handlers see the new state.
            ValueChanged?.Invoke(this, newValue);
        }

        return Current;
    }

    public T Decrement()
    {
        var nextIndex = CurrentIndex - 1;
        if (nextIndex >= 0)
        {
            var newValue = Values[nextIndex];
            CurrentIndex = nextIndex;
            Current = newValue;

            ValueChanged?.Invoke(this, newValue);
        }

        return Current;
    }

    public T Reset()
    {
        var newValue = Values[_defaultIndex];
        CurrentIndex = _defaultIndex;
        Current = newValue;

        // Raised even when already at the default index.
        ValueChanged?.Invoke(this, newValue);

        return Current;
    }
}
