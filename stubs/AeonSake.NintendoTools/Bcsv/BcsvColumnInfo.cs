// Stand-in for AeonSake.NintendoTools.FileFormats.Bcsv (no registry serves it).
using System.Globalization;

namespace AeonSake.NintendoTools.FileFormats.Bcsv;

/// <summary>A BCSV column: name, hash, data type and cell size.</summary>
public sealed class BcsvColumnInfo
{
    private static readonly Dictionary<string, BcsvDataType> TypeNames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["s8"] = BcsvDataType.S8,
        ["u8"] = BcsvDataType.U8,
        ["s16"] = BcsvDataType.S16,
        ["u16"] = BcsvDataType.U16,
        ["s32"] = BcsvDataType.S32,
        ["u32"] = BcsvDataType.U32,
        ["s64"] = BcsvDataType.S64,
        ["u64"] = BcsvDataType.U64,
        ["f32"] = BcsvDataType.F32,
        ["f64"] = BcsvDataType.F64,
        ["crc32"] = BcsvDataType.Crc32,
        ["mmh3"] = BcsvDataType.Mmh3,
        ["str"] = BcsvDataType.String,
        ["u8[]"] = BcsvDataType.Raw,
    };

    private BcsvColumnInfo(string name, uint hash, BcsvDataType dataType, int length)
    {
        Name = name;
        Hash = hash;
        DataType = dataType;
        Length = length;
    }

    /// <summary>The column name; "0x" and the hex hash when the name is unknown.</summary>
    public string Name { get; }

    /// <summary>The column hash stored in the file.</summary>
    public uint Hash { get; }

    /// <summary>The type of the column's cells.</summary>
    public BcsvDataType DataType { get; }

    /// <summary>The cell size in bytes; 0 or -1 for a String or Raw column sized by its longest value.</summary>
    public int Length { get; }

    /// <summary>Creates a named column; a length below the type's size becomes that size.</summary>
    public static BcsvColumnInfo Create(string name, uint hash, BcsvDataType dataType, int length) =>
        new(name, hash, dataType, Math.Max(length, GetSize(dataType)));

    /// <summary>Creates a column known only by its hash.</summary>
    public static BcsvColumnInfo Create(uint hash, BcsvDataType dataType, int length) =>
        Create(BcsvHashMap.ToHex(hash), hash, dataType, length);

    /// <summary>
    /// Parses "name|type" or "name|type|length"; a "0x" hex name is the hash itself, any other name is hashed
    /// with CRC32 (UTF-8).
    /// </summary>
    public static BcsvColumnInfo Parse(string line)
    {
        var parts = line.Split('|', StringSplitOptions.TrimEntries);
        if (parts.Length is < 2 or > 3 || parts[0].Length == 0)
        {
            throw new FormatException("Expected \"name|type\" or \"name|type|length\".");
        }
        if (!TypeNames.TryGetValue(parts[1], out var dataType))
        {
            throw new FormatException($"Unknown data type \"{parts[1]}\".");
        }
        var length = parts.Length == 3 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : -1;
        return Create(parts[0], BcsvHashMap.ParseHash(BcsvDataType.Crc32, parts[0]), dataType, length);
    }

    /// <summary>Returns the column name.</summary>
    public override string ToString() => Name;

    /// <summary>The fixed size of a type; -1 for String and Raw.</summary>
    internal static int GetSize(BcsvDataType dataType) => dataType switch
    {
        BcsvDataType.S8 or BcsvDataType.U8 => 1,
        BcsvDataType.S16 or BcsvDataType.U16 => 2,
        BcsvDataType.S32 or BcsvDataType.U32 or BcsvDataType.F32 or BcsvDataType.Crc32 or BcsvDataType.Mmh3 => 4,
        BcsvDataType.S64 or BcsvDataType.U64 or BcsvDataType.F64 => 8,
        _ => -1,
    };
}
