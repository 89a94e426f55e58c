using System.Collections.ObjectModel;
using AeonSake.BinaryTools.Converters;
using AeonSake.NintendoTools.Hashing;
using MsbtEditor.Core;
using YamlDotNet.Serialization;

namespace MsbtEditor.Providers;

/// <summary>
/// Configuration file containing data for hexidecimal key names for the byml file.
/// </summary>
public sealed class BymlConfig : ConfigBase
{
    /// <summary>
    /// Collection of unhashed 32-bit key names.
    /// </summary>
    public List<string> Hashes { get; set; } = [];

    /// <summary>
    /// Collection of unhashed values with hashed key indices.
    /// </summary>
    [YamlIgnore]
    public Dictionary<string, string> HashValues { get; set; } = [];

    /// <inheritdoc/>
    public override void Validate(string configRoot)
    {
        // Validate builds the lookup from hex CRC32 text to key name that both reading and writing
        // use.
        var crc32 = new Crc32Hash();
        var hashValues = new Dictionary<string, string>(Hashes.Count);

        foreach (var hash in Hashes)
        {
            // Pre-hash all keys in list, assuming 32-bit key size
            // This way we can convert back and forth easily
            var hashed = crc32.Compute(hash);
            // TryAdd keeps the first name when two names share a hash, so earlier list entries
            // win.
            hashValues.TryAdd(HexConverter.ToString(hashed), hash);
        }

        // HashValues is replaced as a whole rather than edited, so a lookup is never seen half
        // built.
        HashValues = hashValues;
    }

    /// <inheritdoc/>
    public override void Merge(ConfigBase other)
    {
        if (other is not BymlConfig bymlConfig)
        {
            return;
        }

        foreach (var hash in bymlConfig.Hashes)
        {
            // Duplicates are appended as they come; Validate drops them when it builds HashValues.
            Hashes.Add(hash);
        }

        base.Merge(other);
    }
}
