// Stand-in for AeonSake.NintendoTools.FileFormats.Rarc (no registry serves it): the RARC archive model.
namespace AeonSake.NintendoTools.FileFormats.Rarc;

/// <summary>A RARC archive (big-endian).</summary>
public class RarcFile
{
    /// <summary>The root folder; its name is stored in the archive.</summary>
    public RarcDirectoryNode RootNode { get; set; } = new();
}

/// <summary>A RARC file or folder.</summary>
public interface IRarcNode
{
    /// <summary>Entry name.</summary>
    string Name { get; }
}

/// <summary>A RARC file.</summary>
public class RarcFileNode : IRarcNode
{
    /// <inheritdoc/>
    public string Name { get; set; } = "";

    /// <summary>File data.</summary>
    public byte[] Data { get; set; } = [];

    /// <summary>Where the game loads the file.</summary>
    public PreloadType Preload { get; set; } = PreloadType.Mram;
}

/// <summary>A RARC folder (the "." and ".." entries are not listed).</summary>
public class RarcDirectoryNode : IRarcNode
{
    /// <inheritdoc/>
    public string Name { get; set; } = "";

    /// <summary>Folder entries.</summary>
    public List<IRarcNode> Children { get; set; } = [];
}

/// <summary>Load flag of a RARC file entry (the values are the entry flag bits).</summary>
public enum PreloadType : byte
{
    /// <summary>Preloaded to main RAM.</summary>
    Mram = 0x10,

    /// <summary>Preloaded to auxiliary RAM.</summary>
    Aram = 0x20,

    /// <summary>Loaded from disc when needed.</summary>
    Dvd = 0x40,
}
