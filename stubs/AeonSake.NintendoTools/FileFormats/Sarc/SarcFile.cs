// Stand-in for AeonSake.NintendoTools.FileFormats.Sarc (no registry serves it): the SARC archive model.
namespace AeonSake.NintendoTools.FileFormats.Sarc;

/// <summary>A SARC archive: flat entries whose names may hold "/"-separated folders.</summary>
public class SarcFile
{
    /// <summary>Byte order of the archive.</summary>
    public bool BigEndian { get; set; }

    /// <summary>Multiplier of the name hash (0x65 in official files).</summary>
    public uint HashKey { get; set; } = 0x65;

    /// <summary>The entries. Entries stored without a name are named "0x" plus their hash in 8 hex digits.</summary>
    public List<SarcContent> Files { get; set; } = [];
}

/// <summary>One SARC entry.</summary>
public class SarcContent
{
    /// <summary>Full entry name.</summary>
    public string Name { get; set; } = "";

    /// <summary>Entry data.</summary>
    public byte[] Data { get; set; } = [];
}
