// Stand-in for AeonSake.NintendoTools.FileFormats.Msbt (no registry serves it): turns MSBT control tags into
// {{name:type arg="value"}} text and back, written from the public format description.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using BinaryReader = AeonSake.BinaryTools.BinaryReader;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;
using AeonSake.BinaryTools.Converters;

namespace AeonSake.NintendoTools.FileFormats.Msbt;

/// <summary>
/// Formats control tags with the tag definitions: "{{name arg="v"}}" for a tag of one type, "{{name:type ...}}" otherwise,
/// "{{/name}}" for a region end. A tag no definition describes exactly is kept as "{{group:type data="0x..."}}".
/// </summary>
public sealed partial class MsbtTagFormatter
{
    private const string DataArgument = "data";

    /// <summary>Creates a formatter for the given tag definitions.</summary>
    public MsbtTagFormatter(IEnumerable<MsbtTagInfo> tags) => TagMap = new MsbtTagMap(tags);

    /// <summary>The tag definitions.</summary>
    public MsbtTagMap TagMap { get; }

    [GeneratedRegex("""\{\{\s*(/)?\s*([A-Za-z0-9_\-.]+)(?::([A-Za-z0-9_\-.]+))?((?:\s+[A-Za-z0-9_\-.]+="[^"]*")*)\s*\}\}""")]
    internal static partial Regex TagRegex();

    [GeneratedRegex("([A-Za-z0-9_\\-.]+)=\"([^\"]*)\"")]
    private static partial Regex ArgumentRegex();

    /// <summary>Reads a tag after its control character (0xE start or 0xF end) and returns its text.</summary>
    internal string ReadTag(BinaryReader reader, bool end, Encoding encoding, int charSize)
    {
        var group = reader.ReadUInt16();
        if (end)
        {
            // The end tag always takes 6 bytes with its control character.
            var endType = charSize < 4 ? reader.ReadUInt16() : (ushort)0;
            reader.Skip(charSize == 1 ? 1 : 0);
            var endTag = TagMap.Find(group, endType);
            return "{{/" + (endTag is null ? $"{group}:{endType}" : GetName(endTag, endType)) + "}}";
        }

        var type = reader.ReadUInt16();
        var data = reader.ReadBytes(reader.ReadUInt16());
        var tag = TagMap.Find(group, type);
        if (tag is not null && TryFormatArguments(tag, data, reader.BigEndian, encoding, charSize, out var arguments))
            return "{{" + GetName(tag, type) + arguments + "}}";
        return $"{{{{{group}:{type}" + (data.Length > 0 ? $" {DataArgument}=\"{HexConverter.ToString(data, true)}\"" : string.Empty) + "}}";
    }

    /// <summary>Writes a tag matched by <see cref="TagRegex"/>, starting with its control character.</summary>
    internal void WriteTag(BinaryWriter writer, Match match, Encoding encoding, int charSize)
    {
        var end = match.Groups[1].Success;
        var name = match.Groups[2].Value;
        var typeText = match.Groups[3].Success ? match.Groups[3].Value : null;
        var arguments = ArgumentRegex().Matches(match.Groups[4].Value)
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value, StringComparer.OrdinalIgnoreCase);

        ushort group, type;
        byte[] data;
        if (TagMap.TryResolve(name, typeText, out var tag, out type))
        {
            group = (ushort)tag.Group;
            data = end ? [] : WriteArguments(tag, arguments, writer.BigEndian, encoding);
        }
        else if (ushort.TryParse(name, out group) && ushort.TryParse(typeText, out type))
        {
            data = arguments.TryGetValue(DataArgument, out var hex) ? HexConverter.FromString(hex) : [];
        }
        else throw new InvalidDataException($"Unknown tag \"{match.Value}\".");

        writer.Write(encoding.GetBytes(end ? "\u000F" : "\u000E"));
        writer.Write(group);
        if (end)
        {
            if (charSize < 4) writer.Write(type);
            writer.Pad(charSize == 1 ? 1 : 0);
            return;
        }
        writer.Write(type);
        var padding = (charSize - data.Length % charSize) % charSize;
        writer.Write((ushort)(data.Length + padding));
        writer.Write(data);
        writer.Pad(padding);
    }

    private static string GetName(MsbtTagInfo tag, ushort type)
    {
        if (tag.Type >= 0) return tag.Name;
        var typeText = type.ToString(CultureInfo.InvariantCulture);
        return tag.Name + ":" + (tag.TypeMap.TryGetByValue(typeText, out var item) ? item.NameOrValue : typeText);
    }

    private static bool TryFormatArguments(MsbtTagInfo tag, byte[] data, bool bigEndian, Encoding encoding, int charSize, out string text)
    {
        using var reader = new BinaryReader(new MemoryStream(data), bigEndian);
        var sb = new StringBuilder();
        try
        {
            foreach (var argument in tag.Arguments)
            {
                var values = new string[Math.Max(argument.ArrayLength, 1)];
                for (var i = 0; i < values.Length; ++i) values[i] = ReadValue(reader, argument, encoding);
                if (argument.IsPadding) continue;
                sb.Append(' ').Append(argument.Name).Append("=\"")
                    .Append(argument.ArrayLength > 0 ? "[" + string.Join(",", values) + "]" : values[0]).Append('"');
            }
        }
        catch (EndOfStreamException)
        {
            text = string.Empty;
            return false;
        }
        text = sb.ToString();
        // Zero bytes that only pad the parameters to whole code units count as read.
        return tag.Discard || data.Length - reader.Position < charSize && data.Skip((int)reader.Position).All(b => b == 0);
    }

    private static string ReadValue(BinaryReader reader, MsbtArgumentInfo argument, Encoding encoding)
    {
        var inv = CultureInfo.InvariantCulture;
        var text = argument.DataType.Name switch
        {
            "bool" => reader.ReadByte() != 0 ? "true" : "false",
            "u8" or "pad" => reader.ReadByte().ToString(inv),
            "s8" => reader.ReadSByte().ToString(inv),
            "u16" => reader.ReadUInt16().ToString(inv),
            "s16" => reader.ReadInt16().ToString(inv),
            "u32" => reader.ReadUInt32().ToString(inv),
            "s32" => reader.ReadInt32().ToString(inv),
            "u64" => reader.ReadUInt64().ToString(inv),
            "s64" => reader.ReadInt64().ToString(inv),
            "f32" => FormatFloat(reader.ReadSingle().ToString(inv)),
            "f64" => FormatFloat(reader.ReadDouble().ToString(inv)),
            "hex" => "0x" + reader.ReadByte().ToString("X2", inv),
            "bin" => "0b" + Convert.ToString(reader.ReadByte(), 2).PadLeft(8, '0'),
            _ => reader.ReadString(reader.ReadUInt16(), encoding)
        };
        return argument.ValueMap.TryGetByValue(text, out var item) ? item.NameOrValue : text;
    }

    /// <summary>Gives whole numbers a ".0" so the text reads as a float.</summary>
    private static string FormatFloat(string text) => text.All(c => char.IsDigit(c) || c == '-') ? text + ".0" : text;

    private static byte[] WriteArguments(MsbtTagInfo tag, Dictionary<string, string> arguments, bool bigEndian, Encoding encoding)
    {
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream, bigEndian);
        foreach (var argument in tag.Arguments)
        {
            var count = Math.Max(argument.ArrayLength, 1);
            var text = argument.IsPadding ? null : arguments.GetValueOrDefault(argument.Name);
            var values = text is null ? [] : argument.ArrayLength > 0 ? text.Trim('[', ']').Split(',') : [text];
            for (var i = 0; i < count; ++i)
            {
                var value = i < values.Length ? values[i].Trim() : argument.DataType.Name == "str" ? string.Empty : "0";
                WriteValue(writer, argument, argument.ValueMap.TryGetValue(value, out var item) ? item.Value : value, encoding);
            }
        }
        return stream.ToArray();
    }

    private static void WriteValue(BinaryWriter writer, MsbtArgumentInfo argument, string text, Encoding encoding)
    {
        var inv = CultureInfo.InvariantCulture;
        switch (argument.DataType.Name)
        {
            case "bool": writer.Write((byte)(text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1" ? 1 : 0)); break;
            case "f32": writer.Write(float.Parse(text, inv)); break;
            case "f64": writer.Write(double.Parse(text, inv)); break;
            case "str":
                var bytes = encoding.GetBytes(text);
                writer.Write((ushort)bytes.Length);
                writer.Write(bytes);
                break;
            default:
                if (!TryParseInteger(text, out var number)) throw new InvalidDataException($"\"{text}\" is not a valid value for argument \"{argument.Name}\".");
                switch (argument.DataType.Name)
                {
                    case "u16": case "s16": writer.Write((ushort)number); break;
                    case "u32": case "s32": writer.Write((uint)number); break;
                    case "u64": case "s64": writer.Write(number); break;
                    default: writer.Write((byte)number); break;
                }
                break;
        }
    }

    /// <summary>Parses a decimal, 0x hex or 0b binary integer; unsigned 64-bit values wrap.</summary>
    internal static bool TryParseInteger(string text, out long value)
    {
        value = 0;
        try
        {
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) value = Convert.ToInt64(text[2..], 16);
            else if (text.StartsWith("0b", StringComparison.OrdinalIgnoreCase)) value = Convert.ToInt64(text[2..], 2);
            else if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value)) return true;
            else if (ulong.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var unsigned)) value = (long)unsigned;
            else return false;
            return true;
        }
        catch (Exception e) when (e is FormatException or ArgumentException or OverflowException)
        {
            return false;
        }
    }
}
