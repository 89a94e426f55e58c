/*
 * Maps types to values with lookups that fall back along the type hierarchy: an exact key wins,
 * then any interface the type implements, then base classes from nearest upward. Adding overwrites
 * an existing entry. Contains and the ICollection Contains use the same fallback lookup, while
 * Remove, CopyTo and enumeration work on the exact keys stored.
 */
using System.Diagnostics.CodeAnalysis;

namespace MsbtEditor.Core;

public sealed class TypeDictionary<TValue> : ICollection<KeyValuePair<Type, TValue>>
{
    private readonly Dictionary<Type, TValue> _dictionary;

    public TypeDictionary()
    {
        _dictionary = [];
    }

    public TypeDictionary(int capacity)
    {
        _dictionary = new Dictionary<Type, TValue>(capacity);
    }

    public TypeDictionary(IDictionary<Type, TValue> dictionary)
    {
        _dictionary = new Dictionary<Type, TValue>(dictionary);
    }

    public TypeDictionary(IEnumerable<KeyValuePair<Type, TValue>> collection)
    {
        _dictionary = new Dictionary<Type, TValue>(collection);
    }

    /// <inheritdoc />
    public int Count => _dictionary.Count;

    public void Add<T>(TValue value)
    {
        // Indexer assignment, so registering a type twice keeps the last value instead of
        // throwing.
        _dictionary[typeof(T)] = value;
    }

    public void Add(Type type, TValue value)
    {
        _dictionary[type] = value;
    }

    public bool Contains<T>()
    {
        // True also when only an interface or base class of T is registered.
        return TryGet(typeof(T), out _);
    }

    public bool Contains(Type type)
    {
        return TryGet(type, out _);
    }

    public bool Remove<T>()
    {
        return _dictionary.Remove(typeof(T));
    }

    public bool Remove(Type type)
    {
        return _dictionary.Remove(type);
    }

    public void Clear()
    {
        _dictionary.Clear();
    }

    public bool TryGet<T>([MaybeNullWhen(false)] out TValue value)
    {
        return TryGet(typeof(T), out value);
    }

    public bool TryGet(Type type, [MaybeNullWhen(false)] out TValue value)
    {
        value = default;
        if (_dictionary.TryGetValue(type, out value))
        {
            return true;
        }

        // Interfaces are tried before any base class: for FileStream with both IDisposable and
        // Stream registered, the IDisposable value is returned. The order of GetInterfaces is not
        // fixed, so when several registered interfaces match, which one wins is not fixed either.
        foreach (var iface in type.GetInterfaces())
        {
            if (_dictionary.TryGetValue(iface, out value))
            {
                return true;
            }
        }

        // Walks up from the direct base to object, so a value registered for object matches every
        // class type that reaches this loop.
        for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
        {
            if (_dictionary.TryGetValue(baseType, out value))
            {
                return true;
            }
        }

        return false;
    }

    public TValue GetOrDefault<T>(TValue defaultValue)
    {
        // Uses the same fallback lookup, so the default is returned only when no exact, interface
        // or base-class entry exists.
        return TryGet<T>(out var value) ? value : defaultValue;
    }

    public TValue GetOrDefault(Type type, TValue defaultValue)
    {
        return TryGet(type, out var value) ? value : defaultValue;
    }

    #region ICollection

    bool ICollection<KeyValuePair<Type, TValue>>.IsReadOnly => false;

    void ICollection<KeyValuePair<Type, TValue>>.Add(KeyValuePair<Type, TValue> item)
    {
        _dictionary[item.Key] = item.Value;
    }

    bool ICollection<KeyValuePair<Type, TValue>>.Contains(KeyValuePair<Type, TValue> item)
    {
        // Ignores the pair's value and applies the fallback lookup to its key.
        return TryGet(item.Key, out _);
    }

    bool ICollection<KeyValuePair<Type, TValue>>.Remove(KeyValuePair<Type, TValue> item)
    {
        // Removes the exact key whatever value the pair carries.
        return Remove(item.Key);
    }

    public void CopyTo(KeyValuePair<Type, TValue>[] array, int arrayIndex)
    {
        ((ICollection<KeyValuePair<Type, TValue>>)_dictionary).CopyTo(array, arrayIndex);
    }

    public IEnumerator<KeyValuePair<Type, TValue>> GetEnumerator()
    {
        // Yields only the stored pairs; types reachable through fallback are not listed.
        return _dictionary.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion
}
