namespace MsbtEditor.Core;

/// <summary>
/// An item that can take over the data of a matching item.
/// </summary>
public interface IMergeable<T>
{
    /// <summary>
    /// Whether the item describes the same thing as this one.
    /// </summary>
    bool CanMerge(T item);

    /// <summary>
    /// Takes over the data of the other item.
    /// </summary>
    void Merge(T other);
}
