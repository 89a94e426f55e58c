/*
 * Turns a loosely specified BCSV column description, deserialized through YamlDotNet attributes,
 * into a BcsvColumnInfo. GetInfo fills in whatever is missing. The hash comes from a CRC32 of the
 * name, and when no type is given, the data type and length come from a suffix at the end of the
 * name, worked out by the private name and type parsers.
 */
using AeonSake.NintendoTools.FileFormats.Bcsv;
using AeonSake.NintendoTools.Hashing;
using System.Buffers.Binary;
using System.Text;
using YamlDotNet.Serialization;

namespace MsbtEditor.Providers;

/// <summary>
/// Represents a BCSV column header.
/// </summary>
public sealed class BcsvHeader
{
    #region Fields

    /// <summary>
    /// Shared hasher that GetInfo uses to derive a hash from the column name.
    /// </summary>
    private static readonly Crc32Hash Crc32 = new();

    #endregion

    #region Constructors

    #endregion
    #region Properties

    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Read as "type" in YAML; accepts the names listed in TryParseDataType, in any case.
    /// </summary>
    [YamlMember(Alias = "type")]
    public string DataType { get; set; } = string.Empty;

    /// <summary>
    /// When null, GetInfo computes the hash from Name.
    /// </summary>
    public uint? Hash { get; set; }

    /// <summary>
    /// With an explicit type, a value of 0 lets GetInfo take a string length from the name or fall
    /// back to -1 for string and raw columns. With no type, only a negative value takes effect.
    /// </summary>
    public int Length { get; set; }

    #endregion

    #region Methods

    public BcsvColumnInfo GetInfo()
    {
        var hasName = !string.IsNullOrWhiteSpace(Name);
        uint hash;
        if (Hash.HasValue)
        {
            hash = Hash.Value;
        }
        else if (hasName)
        {
            // The CRC32 digest of the UTF-8 name is read as a big-endian uint.
            hash = BinaryPrimitives.ReadUInt32BigEndian(Crc32.Compute(Name, Encoding.UTF8));
        }
        else
        {
            throw new InvalidDataException("BCSV column must have a name or hash.");
        }

        BcsvDataType dataType;
        var length = Length;
        if (!string.IsNullOrEmpty(DataType))
        {
            if (!TryParseDataType(DataType, out dataType))
            {
                throw new InvalidDataException($"Failed to parse \"{DataType}\" as column data type.");
            }
            // A String column named "Label string64" with no Length gets 64; without such a suffix
            // it gets -1.
            if (dataType == BcsvDataType.String && length == 0)
            {
                if (!TryGetStringLengthFromName(Name, out length))
                {
                    length = -1;
                }
            }
            else if (dataType == BcsvDataType.Raw && length == 0)
            {
                length = -1;
            }
        }
        else if (hasName)
        {
            if (!TryGetDataTypeFromName(Name, out dataType, out length))
            {
                throw new InvalidDataException($"Failed to determine data type from \"{Name}\".");
            }
            // Only a negative Length replaces the length taken from the name; a positive Length is
            // ignored on this path.
            if (Length < 0)
            {
                length = Length;
            }
        }
        else
        {
            throw new InvalidDataException("BCSV column must have a data type if only a hash value is provided.");
        }

        return hasName
            ? BcsvColumnInfo.Create(Name, hash, dataType, length)
            : BcsvColumnInfo.Create(hash, dataType, length);
    }

    /// <summary>
    /// Only a space separates the suffix here, unlike in TryGetDataTypeFromName, so
    /// "Label.string64" yields no length, while "Label string64" yields 64.
    /// </summary>
    private static bool TryGetStringLengthFromName(string str, out int length)
    {
        length = 0;
        var index = str.Trim().LastIndexOf(' ');
        if (index < 0)
        {
            return false;
        }
        var text = str.Trim()[(index + 1)..].Trim();
        if (!text.StartsWith("string"))
        {
            return false;
        }
        // A suffix without a number, such as "strings", gives no length.
        return int.TryParse(text[6..], out length);
    }

    /// <summary>
    /// For example, "Id.u32" gives U32 with length 0, "Text string32" gives String with length 32,
    /// and "Key hshCstringRef" gives Crc32.
    /// </summary>
    private static bool TryGetDataTypeFromName(string str, out BcsvDataType dataType, out int length)
    {
        dataType = default;
        length = 0;
        var index = str.Trim().LastIndexOfAny(['.', ' ']);
        if (index < 0)
        {
            return false;
        }
        var typeName = str.Trim()[(index + 1)..].Trim();
        // A bare "string" suffix carries no length and is read as a type name below.
        if (typeName.StartsWith("string") && int.TryParse(typeName[6..], out length))
        {
            dataType = BcsvDataType.String;
            return true;
        }
        if (typeName == "hshCstringRef")
        {
            dataType = BcsvDataType.Crc32;
            return true;
        }
        return TryParseDataType(typeName, out dataType);
    }

    /// <summary>
    /// The input is trimmed and lowercased first, so "U32 " and "u32" give the same type, and
    /// several aliases map to one type, such as "str" and "string".
    /// </summary>
    private static bool TryParseDataType(string str, out BcsvDataType dataType)
    {
        switch (str.Trim().ToLower())
        {
            case "s8":
                dataType = BcsvDataType.S8;
                return true;

            case "u8":
                dataType = BcsvDataType.U8;
                return true;

            case "s16":
                dataType = BcsvDataType.S16;
                return true;

            case "u16":
                dataType = BcsvDataType.U16;
                return true;

            case "s32":
                dataType = BcsvDataType.S32;
                return true;

            case "u32":
                dataType = BcsvDataType.U32;
                return true;

            case "s64":
                dataType = BcsvDataType.S64;
                return true;

            case "u64":
                dataType = BcsvDataType.U64;
                return true;

            case "f32":
                dataType = BcsvDataType.F32;
                return true;

            case "f64":
                dataType = BcsvDataType.F64;
                return true;

            case "crc":
            case "crc32":
                dataType = BcsvDataType.Crc32;
                return true;

            case "mmh3":
                dataType = BcsvDataType.Mmh3;
                return true;

            case "str":
            case "string":
                dataType = BcsvDataType.String;
                return true;
            case "raw":
            case "u8[]":
            case "s8[]":
                dataType = BcsvDataType.Raw;
                return true;
        }

        dataType = default;
        return false;
    }

    #endregion
}
