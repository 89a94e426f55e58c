// Stand-in for AeonSake.NintendoTools.FileFormats.Bcsv (no registry serves it).
namespace AeonSake.NintendoTools.FileFormats.Bcsv;

/// <summary>A BCSV table: columns and rows of cell values.</summary>
public sealed class BcsvFile
{
    /// <summary>The version of the extended ("VSCB") header; 0 when the file has none.</summary>
    public uint Version { get; set; }

    /// <summary>The header flag at offset 0x0B.</summary>
    public bool UsesEnglishEnumLabels { get; set; }

    /// <summary>The columns in table order.</summary>
    public IList<BcsvColumnInfo> Columns { get; set; } = [];

    /// <summary>
    /// The rows; cells are sbyte, byte, short, ushort, int, uint, long, ulong, float, double, string (Crc32, Mmh3,
    /// String) or byte[] (Raw) by column type.
    /// </summary>
    public IList<IList<object?>> Rows { get; set; } = [];
}
