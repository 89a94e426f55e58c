// Stand-in for AeonSake.NintendoTools.FileFormats.Darc (no registry serves it): the DARC archive model.
namespace AeonSake.NintendoTools.FileFormats.Darc;

/// <summary>A DARC archive. Content holds the entries below the root "" and "." folders, which the writer adds back.</summary>
public class DarcFile
{
    /// <summary>Byte order of the archive.</summary>
    public bool BigEndian { get; set; }

    /// <summary>Top-level entries.</summary>
    public List<IDarcNode> Content { get; set; } = [];
}

/// <summary>A DARC file or folder.</summary>
public interface IDarcNode
{
    /// <summary>Entry name.</summary>
    string Name { get; }
}

/// <summary>A DARC file.</summary>
public class DarcFileNode : IDarcNode
{
    /// <inheritdoc/>
    public string Name { get; set; } = "";

    /// <summary>File data.</summary>
    public byte[] Data { get; set; } = [];
}

/// <summary>A DARC folder.</summary>
public class DarcDirectoryNode : IDarcNode
{
    /// <inheritdoc/>
    public string Name { get; set; } = "";

    /// <summary>Folder entries.</summary>
    public List<IDarcNode> Children { get; set; } = [];
}
