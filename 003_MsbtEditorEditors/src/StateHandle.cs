/*
 * Holds one value and raises ValueChanged only when Set gets a value that the comparer finds
 * different, so subscribers never see redundant notifications.
 */
namespace MsbtEditor.Editors;

internal sealed partial class StateHandle<T>
{
    private static readonly EqualityComparer<T> DefaultComparer = EqualityComparer<T>.Default;

    private EqualityComparer<T> _comparer;

    public StateHandle(T initialValue)
        : this(initialValue, DefaultComparer)
    {
    }

    public T Value { get; private set; }
    public event EventHandler? ValueChanged;

    public void Set(T value)
    {
        if (this._comparer.Equals(this.Value, value)) { return; }
        // Value is assigned before the event fires, so handlers read the new value.
        this.Value = value;
        this.ValueChanged?.Invoke(this, EventArgs.Empty);
    }
}
