/*
 * Lets any list dictionary answer a lookup with an empty list instead of false when the key is
 * absent.
 */
namespace MsbtEditor.Core;

public static class IListDictionaryExtensions
{
    public static IReadOnlyList<TValue> GetValuesOrDefault<TKey, TValue>(this IListDictionary<TKey, TValue> dictionary, TKey key)
    {
        // The empty list is a new one, not stored in the dictionary, so nothing added to it is
        // kept.
        return dictionary.TryGetValues(key, out var values) ? values : [];
    }
}
