// Stand-in for AeonSake.NintendoTools.FileFormats.Byml (no registry serves it): the document model.
namespace AeonSake.NintendoTools.FileFormats.Byml;

/// <summary>A BYML document. All properties are settable so YAML can (de)serialize it by reflection.</summary>
public class BymlFile
{
    /// <summary>Whether the file is big-endian ("BY") rather than little-endian ("YB").</summary>
    public bool BigEndian { get; set; }

    /// <summary>The format version (1-7).</summary>
    public int Version { get; set; } = 7;

    /// <summary>The root node (a container).</summary>
    public IBymlNode RootNode { get; set; } = new BymlDictionary();
}
