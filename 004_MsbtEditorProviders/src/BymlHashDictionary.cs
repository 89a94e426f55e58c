using AeonSake.BinaryTools.Converters;
using AeonSake.NintendoTools.FileFormats.Byml;
using AeonSake.NintendoTools.Hashing;

namespace MsbtEditor.Providers;

/// <summary>
/// A byml dictionary extension that contains hashes of keys.
/// </summary>
internal sealed class BymlHashDictionary : BymlDictionary
{
    /// <summary>
    /// Initializes a new empty hash dictionary.
    /// </summary>
    public BymlHashDictionary()
    {
    }

    /// <summary>
    /// Initializes a new empty hash dictionary.
    /// </summary>
    /// <param name="capacity">The number of elements the hash dictionary can initially store.</param>
    public BymlHashDictionary(int capacity) : base(capacity)
    {
    }

    /// <summary>
    /// Create a new <see cref="BymlHashDictionary"/>.
    /// </summary>
    /// <param name="dict">BYML dictionary to use for node.</param>
    /// <param name="hashes">Hash dictionary to use for node.</param>
    /// <returns>New <see cref="BymlHashDictionary"/>.</returns>
    public static IBymlNode Create(BymlDictionary dict, Dictionary<string, string> hashes)
    {
        // Only dictionaries whose keys are all hex strings of up to eight characters are
        // converted; a single readable key leaves the whole dictionary unchanged.
        if (!dict.Keys.All(IsHash))
        {
            return dict;
        }

        var result = new BymlHashDictionary(dict.Count);
        foreach (var (key, value) in dict)
        {
            if (IsHash(key))
            {
                // Pads and uppercases to match the lookup table's form, so key "a1b2" becomes
                // "0000A1B2"; unmatched hashes keep their original text.
                string uHash = key.PadLeft(8, '0').ToUpper();
                result.Add(hashes.GetValueOrDefault(uHash, key), value);
            }
            else
            {
                result.Add(key, value);
            }
        }

        return result;
    }

    /// <summary>
    /// Converts this hash dictionary into a regular dictionary.
    /// </summary>
    /// <param name="hashes">Hash dictionary to use for conversion.</param>
    /// <returns>New converted regular dictionary.</returns>
    public BymlDictionary Convert(Dictionary<string, string> hashes)
    {
        var hash = new Crc32Hash();
        var result = new BymlDictionary(Count);
        foreach (var (key, value) in this)
        {
            // Keys that already look like hashes are kept as is, so a readable name made only of
            // hex letters, such as "cafe", is never hashed.
            result.Add(IsHash(key) ? key : HexConverter.ToString(hash.Compute(key)).TrimStart('0'), value);
        }

        return result;
    }

    /// <summary>
    /// Checks if the value is a hash.
    /// </summary>
    /// <param name="value">Text to use.</param>
    /// <returns>Is value a hash.</returns>
    private static bool IsHash(string value) => value.Length <= 8 && value.All(IsHexChar);

    /// <summary>
    /// Checks if the character is a hex char.
    /// </summary>
    /// <param name="value">Character to use.</param>
    /// <returns>Ia a valid hex character.</returns>
    private static bool IsHexChar(char value)
        => value is >= '0' and <= '9' or >= 'A' and <= 'F' or >= 'a' and <= 'f';
}
