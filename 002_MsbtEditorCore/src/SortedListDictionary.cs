/*
 * Same multi-map as ListDictionary, but backed by a SortedDictionary, so keys and enumeration come
 * out ordered by the key comparer. Add appends to a key's list or creates one; the stored lists
 * are exposed read-only and stay live. RemoveValue drops a key whose list becomes empty, and Trim
 * removes empty lists left by other routes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace MsbtEditor.Core;

public sealed class SortedListDictionary<TKey, TValue> : IListDictionary<TKey, TValue> where TKey : notnull
{
    private readonly SortedDictionary<TKey, List<TValue>> _dictionary;

    public SortedListDictionary()
    {
        _dictionary = [];
    }

    public SortedListDictionary(IDictionary<TKey, List<TValue>> dictionary)
    {
        // Keys of the passed dictionary are re-sorted by the default comparer; its List objects
        // are shared, not copied.
        _dictionary = new SortedDictionary<TKey, List<TValue>>(dictionary);
    }

    public SortedListDictionary(IDictionary<TKey, List<TValue>> dictionary, IComparer<TKey>? comparer)
    {
        // A null comparer falls back to the default comparer of TKey; two source keys that compare
        // equal make the constructor throw.
        _dictionary = new SortedDictionary<TKey, List<TValue>>(dictionary, comparer);
    }

    public SortedListDictionary(IComparer<TKey>? comparer)
    {
        _dictionary = new SortedDictionary<TKey, List<TValue>>(comparer);
    }

    public int Count => _dictionary.Count;
    /// <summary>
    /// Enumerates in comparer order, unlike ListDictionary.
    /// </summary>
    public IReadOnlyCollection<TKey> Keys => _dictionary.Keys;
    public IReadOnlyCollection<IReadOnlyList<TValue>> Values => _dictionary.Values;

    /// <summary>
    /// Throws KeyNotFoundException when the key is absent.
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
    /// Enumerated once; an empty sequence for a new key leaves an empty list stored under it.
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
        // False for an absent key as well as for an empty list.
        return _dictionary.TryGetValue(key, out var list) && list.Count > 0;
    }

    public bool Remove(TKey key)
    {
        return Remove(key, out _);
    }

    /// <summary>
    /// Returns the removed list itself, now owned by the caller.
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
    /// Only the first equal value is removed; the key is dropped when its list becomes empty.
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
        // Works on a snapshot array so the sorted dictionary is not changed while being
        // enumerated.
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
        // Yields pairs lazily in key order, with the stored lists as read-only views.
        return _dictionary.Select(kv => new KeyValuePair<TKey, IReadOnlyList<TValue>>(kv.Key, kv.Value)).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
