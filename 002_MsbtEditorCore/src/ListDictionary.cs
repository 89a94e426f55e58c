/*
 * Multi-map that keeps one List of values per key inside a Dictionary. Add appends to a key's list
 * or creates it, and readers get the stored lists as read-only views, so later adds show through
 * them. A key can hold an empty list, which ContainsKey reports but HasValues does not;
 * RemoveValue drops a key once its last value is gone, and Trim sweeps out any remaining empty
 * lists.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace MsbtEditor.Core;

public sealed class ListDictionary<TKey, TValue> : IListDictionary<TKey, TValue> where TKey : notnull
{
    private readonly Dictionary<TKey, List<TValue>> _dictionary;

    public ListDictionary()
    {
        _dictionary = [];
    }

    public ListDictionary(IDictionary<TKey, List<TValue>> dictionary)
    {
        // Copies the key-to-list entries, but the List objects themselves are shared with the
        // passed dictionary.
        _dictionary = new Dictionary<TKey, List<TValue>>(dictionary);
    }

    public ListDictionary(IEnumerable<KeyValuePair<TKey, List<TValue>>> collection)
    {
        _dictionary = new Dictionary<TKey, List<TValue>>(collection);
    }

    public ListDictionary(IDictionary<TKey, List<TValue>> dictionary, IEqualityComparer<TKey>? comparer)
    {
        _dictionary = new Dictionary<TKey, List<TValue>>(dictionary, comparer);
    }

    public ListDictionary(IEnumerable<KeyValuePair<TKey, List<TValue>>> collection, IEqualityComparer<TKey>? comparer)
    {
        _dictionary = new Dictionary<TKey, List<TValue>>(collection, comparer);
    }

    public ListDictionary(int capacity)
    {
        _dictionary = new Dictionary<TKey, List<TValue>>(capacity);
    }

    public ListDictionary(IEqualityComparer<TKey>? comparer)
    {
        _dictionary = new Dictionary<TKey, List<TValue>>(comparer);
    }

    public ListDictionary(int capacity, IEqualityComparer<TKey>? comparer)
    {
        _dictionary = new Dictionary<TKey, List<TValue>>(capacity, comparer);
    }

    public int Count => _dictionary.Count;
    public IReadOnlyCollection<TKey> Keys => _dictionary.Keys;
    public IReadOnlyCollection<IReadOnlyList<TValue>> Values => _dictionary.Values;

    /// <summary>
    /// Throws KeyNotFoundException for an absent key; TryGetValues or GetValuesOrDefault avoid
    /// that.
    /// </summary>
    public IReadOnlyList<TValue> this[TKey key] => _dictionary[key];

    public void Add(TKey key, TValue value)
    {
        if (_dictionary.TryGetValue(key, out var list))
        {
            list.Add(value);
        }
        else
        {
            _dictionary.Add(key, [value]);
        }
    }

    /// <summary>
    /// The values are enumerated once; an empty sequence for a new key stores an empty list under
    /// that key.
    /// </summary>
    public void Add(TKey key, params IEnumerable<TValue> values)
    {
        if (_dictionary.TryGetValue(key, out var list))
        {
            list.AddRange(values);
        }
        else
        {
            _dictionary.Add(key, [.. values]);
        }
    }

    public bool ContainsKey(TKey key)
    {
        return _dictionary.ContainsKey(key);
    }

    public bool HasValues(TKey key)
    {
        // False both for an absent key and for a key whose list is empty.
        return _dictionary.TryGetValue(key, out var list) && list.Count > 0;
    }

    public bool Remove(TKey key)
    {
        return Remove(key, out _);
    }

    /// <summary>
    /// Hands back the stored list itself, which the dictionary no longer references after removal.
    /// </summary>
    public bool Remove(TKey key, [MaybeNullWhen(false)] out IList<TValue> values)
    {
        if (_dictionary.Remove(key, out var list))
        {
            values = list;
            return true;
        }

        values = null;
        return false;
    }

    /// <summary>
    /// Removes only the first equal value, per List.Remove; the key goes away when that leaves the
    /// list empty, e.g. ["x"] minus "x" removes the key.
    /// </summary>
    public bool RemoveValue(TKey key, TValue value)
    {
        if (!_dictionary.TryGetValue(key, out var list))
        {
            return false;
        }

        if (!list.Remove(value))
        {
            return false;
        }

        if (list.Count == 0)
        {
            _dictionary.Remove(key);
        }

        return true;
    }

    public void Trim()
    {
        // Iterates over a snapshot of the entries so removing keys does not disturb the
        // enumeration.
        foreach (var (key, list) in _dictionary.ToArray())
        {
            if (list.Count == 0)
            {
                _dictionary.Remove(key);
            }
        }
    }

    public void Clear()
    {
        _dictionary.Clear();
    }

    public bool TryGetValues(TKey key, [MaybeNullWhen(false)] out IReadOnlyList<TValue> values)
    {
        if (_dictionary.TryGetValue(key, out var list))
        {
            values = list;
            return true;
        }

        values = null;
        return false;
    }

    public IEnumerator<KeyValuePair<TKey, IReadOnlyList<TValue>>> GetEnumerator()
    {
        // Pairs are wrapped lazily as the enumerator advances, exposing the stored lists without
        // copying them.
        return _dictionary.Select(kv => new KeyValuePair<TKey, IReadOnlyList<TValue>>(kv.Key, kv.Value)).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
