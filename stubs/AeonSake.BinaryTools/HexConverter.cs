// Stand-in for AeonSake.BinaryTools.Converters (no registry serves it).
namespace AeonSake.BinaryTools.Converters;

/// <summary>Converts bytes to upper-case hex text and back.</summary>
public static class HexConverter
{
    /// <summary>Upper-case hex without separators; prefix adds "0x".</summary>
    public static string ToString(ReadOnlySpan<byte> data, bool prefix = false) => (prefix ? "0x" : "") + Convert.ToHexString(data);

    /// <summary>Parses hex text, with or without a "0x" prefix; white space is ignored.</summary>
    public static byte[] FromString(string hex)
    {
        hex = string.Concat(hex.Where(c => !char.IsWhiteSpace(c)));
        if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) hex = hex[2..];
        if (hex.Length % 2 != 0) hex = "0" + hex;
        return Convert.FromHexString(hex);
    }
}
