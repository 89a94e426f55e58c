// Stand-in for AeonSake.NintendoTools.FileFormats.Narc (no registry serves it): the NARC archive model.
namespace AeonSake.NintendoTools.FileFormats.Narc;

/// <summary>A NARC archive.</summary>
public class NarcFile
{
    /// <summary>Byte order of the archive.</summary>
    public bool BigEndian { get; set; }

    /// <summary>Whether entries have names; without names Content is a flat list of files with empty names.</summary>
    public bool HasFileNames { get; set; } = true;

    /// <summary>Top-level entries.</summary>
    public List<INarcNode> Content { get; set; } = [];
}

/// <summary>A NARC file or folder.</summary>
public interface INarcNode
{
    /// <summary>Entry name.</summary>
    string Name { get; }
}

/// <summary>A NARC file.</summary>
public class NarcFileNode : INarcNode
{
    /// <inheritdoc/>
    public string Name { get; set; } = "";

    /// <summary>File data.</summary>
    public byte[] Data { get; set; } = [];
}

/// <summary>A NARC folder.</summary>
public class NarcDirectoryNode : INarcNode
{
    /// <inheritdoc/>
    public string Name { get; set; } = "";

    /// <summary>Folder entries.</summary>
    public List<INarcNode> Children { get; set; } = [];
}
