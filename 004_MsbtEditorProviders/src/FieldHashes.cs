using YamlDotNet.Serialization;

namespace MsbtEditor.Providers;

/// <summary>
/// Represents a set of field hashes.
/// </summary>
public sealed class FieldHashes
{
    #region Constructors

    #endregion
    #region Properties

    /// <summary>
    /// The YAML keys are "crc32" and "mmh3", not the property names.
    /// </summary>
    [YamlMember(Alias = "crc32")]
    public List<string> CrcHashes { get; set; } = [];

    [YamlMember(Alias = "mmh3")]
    public List<string> Mmh3Hashes { get; set; } = [];

    #endregion
}
