namespace MsbtEditor.Editors;

internal sealed partial class StateHandle<T>
{
    /// <summary>
    /// Creates a handle holding the initial value, compared with the given comparer.
    /// </summary>
    public StateHandle(T initialValue, EqualityComparer<T> comparer)
    {
        Value = initialValue;
        _comparer = comparer;
    }
}
