using System.Collections;

namespace MsbtEditor.Core;

/// <summary>
/// Set of distinct, non-null items that may hold one element or many. The de-duplication applies
/// only to Add and AddRange.
/// </summary>
public sealed class SingleOrArray<T> : ICollection<T>, ICollection
{
    private readonly List<T> _list;

    /// <summary>
    /// Initializes a new instance of the <see cref="SingleOrArray{T}"/> class that is empty.
    /// </summary>
    public SingleOrArray()
    {
        _list = [];
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SingleOrArray{T}"/> class with a single element.
    /// </summary>
    /// <param name="item">The element.</param>
    public SingleOrArray(T item)
    {
        _list = new List<T>(1) {item};
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SingleOrArray{T}"/> class containing the elements of the specified collection.
    /// </summary>
    /// <param name="items">The elements.</param>
    public SingleOrArray(params IEnumerable<T> items)
    {
        // Unlike Add, this constructor keeps nulls and duplicates exactly as given.
        _list = [..items];
    }

    /// <inheritdoc />
    public bool IsReadOnly => false;

    /// <inheritdoc />
    public int Count => _list.Count;

    /// <inheritdoc />
    public bool IsSynchronized => false;

    /// <inheritdoc />
    public object SyncRoot => this;

    /// <summary>
    /// Gets the element at the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    public T this[int index] => _list[index];

    /// <inheritdoc />
    public void Add(T item)
    {
        // Null items and items already present are ignored silently, so adding the same item twice
        // leaves Count unchanged.
        if (item == null || _list.Contains(item))
            return;
        
        _list.Add(item);
    }

    /// <summary>
    /// Adds the elements of the specified collection to the end of this.
    /// </summary>
    /// <param name="items">The elements.</param>
    public void AddRange(IEnumerable<T> items)
    {
        // Each item goes through Add, so nulls and duplicates in the input are dropped.
        foreach (var item in items)
            Add(item);
    }
    
    /// <inheritdoc />
    public bool Remove(T item) => _list.Remove(item);

    /// <inheritdoc />
    public void Clear() => _list.Clear();
    
    /// <inheritdoc />
    public bool Contains(T item) => _list.Contains(item);
    
    /// <inheritdoc />
    public void CopyTo(T[] array, int arrayIndex) => _list.CopyTo(array, arrayIndex);

    /// <inheritdoc />
    public void CopyTo(Array array, int index) => ((ICollection) _list).CopyTo(array, index);

    /// <inheritdoc />
    public IEnumerator<T> GetEnumerator() => _list.GetEnumerator();

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
