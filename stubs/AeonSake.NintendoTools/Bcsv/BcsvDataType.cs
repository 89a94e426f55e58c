// Stand-in for AeonSake.NintendoTools.FileFormats.Bcsv (no registry serves it).
namespace AeonSake.NintendoTools.FileFormats.Bcsv;

/// <summary>The data type of a BCSV column.</summary>
public enum BcsvDataType
{
    S8,
    U8,
    S16,
    U16,
    S32,
    U32,
    S64,
    U64,
    F32,
    F64,
    /// <summary>A CRC32 hash, shown as its string when the hash map knows it.</summary>
    Crc32,
    /// <summary>A MurmurHash3 hash, shown as its string when the hash map knows it.</summary>
    Mmh3,
    /// <summary>A UTF-8 string in a fixed-size, zero-padded cell.</summary>
    String,
    /// <summary>Raw bytes.</summary>
    Raw,
}
