// Stand-in for AeonSake.NintendoTools.FileFormats.Arc (no registry serves it): the U8 archive model.
namespace AeonSake.NintendoTools.FileFormats.Arc;

/// <summary>A U8 archive (big-endian). Content holds the entries of the unnamed root folder.</summary>
public class ArcFile
{
    /// <summary>Top-level entries.</summary>
    public List<IArcNode> Content { get; set; } = [];
}

/// <summary>A U8 file or folder.</summary>
public interface IArcNode
{
    /// <summary>Entry name.</summary>
    string Name { get; }
}

/// <summary>A U8 file.</summary>
public class ArcFileNode : IArcNode
{
    /// <inheritdoc/>
    public string Name { get; set; } = "";

    /// <summary>File data.</summary>
    public byte[] Data { get; set; } = [];
}

/// <summary>A U8 folder.</summary>
public class ArcDirectoryNode : IArcNode
{
    /// <inheritdoc/>
    public string Name { get; set; } = "";

    /// <summary>Folder entries.</summary>
    public List<IArcNode> Children { get; set; } = [];
}
