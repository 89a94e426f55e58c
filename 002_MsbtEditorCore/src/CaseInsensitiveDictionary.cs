/*
 * Dictionary whose string keys compare with ordinal, case-ignoring rules, so "Foo" and "FOO"
 * address the same entry. Each constructor passes that comparer; copying a source whose keys
 * differ only in case throws an ArgumentException for the duplicate.
 */
namespace MsbtEditor.Core;

public class CaseInsensitiveDictionary<T> : Dictionary<string, T>
{
    public CaseInsensitiveDictionary() : base(StringComparer.OrdinalIgnoreCase)
    {
    }

    public CaseInsensitiveDictionary(int capacity) : base(capacity, StringComparer.OrdinalIgnoreCase)
    {
    }

    public CaseInsensitiveDictionary(IDictionary<string, T> dictionary) : base(dictionary, StringComparer.OrdinalIgnoreCase)
    {
    }

    public CaseInsensitiveDictionary(IEnumerable<KeyValuePair<string, T>> collection) : base(collection, StringComparer.OrdinalIgnoreCase)
    {
    }
}
