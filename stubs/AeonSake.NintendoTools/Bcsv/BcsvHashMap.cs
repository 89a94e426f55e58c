// Stand-in for AeonSake.NintendoTools.FileFormats.Bcsv (no registry serves it).
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Hashing;
using System.Text;
using AeonSake.NintendoTools.Hashing;

namespace AeonSake.NintendoTools.FileFormats.Bcsv;

/// <summary>Known column infos by hash, and known strings of Crc32 and Mmh3 cells by hash.</summary>
public sealed class BcsvHashMap
{
    private readonly Dictionary<uint, BcsvColumnInfo> _columns = [];
    private readonly Dictionary<uint, string> _crc32Values = [];
    private readonly Dictionary<uint, string> _mmh3Values = [];

    /// <summary>Registers a column under its hash.</summary>
    public void AddColumnInfo(BcsvColumnInfo info) => _columns[info.Hash] = info;

    /// <summary>Registers a string by its CRC32 hash.</summary>
    public void AddCrc32Enum(string value) => _crc32Values[ComputeHash(BcsvDataType.Crc32, value)] = value;

    /// <summary>Registers a string by its MurmurHash3 hash.</summary>
    public void AddMmh3Enum(string value) => _mmh3Values[ComputeHash(BcsvDataType.Mmh3, value)] = value;

    internal bool TryGetColumn(uint hash, [MaybeNullWhen(false)] out BcsvColumnInfo info) => _columns.TryGetValue(hash, out info);

    /// <summary>The known string of a Crc32 or Mmh3 cell, else its hash in hex.</summary>
    internal string GetValue(BcsvDataType dataType, uint hash) =>
        (dataType == BcsvDataType.Crc32 ? _crc32Values : _mmh3Values).TryGetValue(hash, out var value) ? value : ToHex(hash);

    internal static string ToHex(uint hash) => $"0x{hash:X8}";

    /// <summary>Reads "0x" hex text as the hash itself; hashes any other text.</summary>
    internal static uint ParseHash(BcsvDataType dataType, string value) =>
        value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
        && uint.TryParse(value.AsSpan(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var hash)
            ? hash
            : ComputeHash(dataType, value);

    private static uint ComputeHash(BcsvDataType dataType, string value) => dataType == BcsvDataType.Mmh3
        ? Mmh3Hash.HashToUInt32(Encoding.UTF8.GetBytes(value))
        : Crc32.HashToUInt32(Encoding.UTF8.GetBytes(value));
}
