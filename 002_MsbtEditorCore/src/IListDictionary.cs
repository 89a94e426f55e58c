using System.Diagnostics.CodeAnalysis;

namespace MsbtEditor.Core;

/// <summary>
/// A dictionary that maps each key to a list of values.
/// </summary>
public interface IListDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, IReadOnlyList<TValue>>>
{
    /// <summary>
    /// Gets the values stored under the key.
    /// </summary>
    bool TryGetValues(TKey key, [MaybeNullWhen(false)] out IReadOnlyList<TValue> values);
}
