// Stand-in for AeonSake.NintendoTools.FileFormats.Msbt (no registry serves it): writes MSBT files (LBL1, ATR1, TSY1,
// TXT2), written from the public format description.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;
using AeonSake.NintendoTools.FileFormats.Msbt.Sections;
using ValueType = AeonSake.NintendoTools.FileFormats.Msbp.ValueType;

namespace AeonSake.NintendoTools.FileFormats.Msbt;

/// <summary>Writes MSBT (MsgStdBn) files; "{{...}}" tags in message text are written through <see cref="TagFormatter"/>.</summary>
public sealed class MsbtFileWriter
{
    /// <summary>The ATR1 layout; attribute values may be typed values or their text.</summary>
    public IReadOnlyList<MsbtAttributeInfo> Attributes { get; set; } = [];

    /// <summary>Parses control tags.</summary>
    public MsbtTagFormatter TagFormatter { get; set; } = new([]);

    /// <summary>LBL1 bucket count to use instead of the file's own.</summary>
    public int? FixedLabelGroups { get; set; }

    /// <summary>The line break written for each "\n" of message text.</summary>
    public string Newline { get; set; } = "\n";

    /// <summary>Writes the file to the stream.</summary>
    public void Write(MsbtFile file, Stream stream)
    {
        using var buffer = new MemoryStream();
        var writer = new BinaryWriter(buffer, file.BigEndian);
        var encoding = LmsBlocks.GetEncoding(file.EncodingType, file.BigEndian);
        var messages = file.Messages;

        LmsBlocks.WriteHeader(writer, "MsgStdBn", file.EncodingType, file.Version, 2 + (file.HasAttributes ? 1 : 0) + (file.HasStyles ? 1 : 0));
        LmsBlocks.WriteBlock(writer, LmsBlocks.Labels, () => LmsBlocks.WriteLabels(writer, [.. messages.Select(m => m.Label)], FixedLabelGroups ?? file.LabelGroups));
        if (file.HasAttributes) LmsBlocks.WriteBlock(writer, LmsBlocks.Attributes, () => WriteAttributes(writer, file, encoding));
        if (file.HasStyles)
        {
            LmsBlocks.WriteBlock(writer, LmsBlocks.Styles, () =>
            {
                foreach (var message in messages) writer.Write(message.StyleIndex);
            });
        }
        LmsBlocks.WriteBlock(writer, LmsBlocks.Texts, () =>
        {
            var texts = messages.Select(m => EncodeText(m.Text, file.BigEndian, encoding)).ToList();
            writer.Write((uint)texts.Count);
            var offset = 4 + texts.Count * 4;
            foreach (var text in texts)
            {
                writer.Write((uint)offset);
                offset += text.Length;
            }
            foreach (var text in texts) writer.Write(text);
        });

        writer.JumpTo(0x12);
        writer.Write((uint)buffer.Length);
        buffer.Position = 0;
        buffer.CopyTo(stream);
    }

    private void WriteAttributes(BinaryWriter writer, MsbtFile file, Encoding encoding)
    {
        var inv = CultureInfo.InvariantCulture;
        var size = Math.Max(file.AttributeSize, Attributes.Sum(a => a.Size));
        writer.Write((uint)file.Messages.Count);
        writer.Write((uint)size);
        var strings = new List<byte[]>();
        var stringOffset = 8 + file.Messages.Count * size;
        foreach (var message in file.Messages)
        {
            var entryStart = writer.Position;
            foreach (var attribute in Attributes)
            {
                var value = message.AttributeData.GetValueOrDefault(attribute.Name) ?? (attribute.Type == ValueType.String ? string.Empty : 0);
                switch (attribute.Type)
                {
                    case ValueType.SByte: writer.Write(Convert.ToSByte(value, inv)); break;
                    case ValueType.UInt16: writer.Write(Convert.ToUInt16(value, inv)); break;
                    case ValueType.Int16: writer.Write(Convert.ToInt16(value, inv)); break;
                    case ValueType.UInt32: writer.Write(Convert.ToUInt32(value, inv)); break;
                    case ValueType.Int32: writer.Write(Convert.ToInt32(value, inv)); break;
                    case ValueType.Float: writer.Write(Convert.ToSingle(value, inv)); break;
                    case ValueType.String:
                        writer.Write((uint)stringOffset);
                        strings.Add(encoding.GetBytes(Convert.ToString(value, inv) + "\0"));
                        stringOffset += strings[^1].Length;
                        break;
                    case ValueType.Enum:
                        var index = value is string name ? attribute.EnumValues.IndexOf(name) : -1;
                        writer.Write(index >= 0 ? (byte)index : Convert.ToByte(value, inv));
                        break;
                    default: writer.Write(Convert.ToByte(value, inv)); break;
                }
            }
            writer.Pad((int)(entryStart + size - writer.Position));
        }
        foreach (var bytes in strings) writer.Write(bytes);
    }

    private byte[] EncodeText(string text, bool bigEndian, Encoding encoding)
    {
        using var stream = new MemoryStream();
        var writer = new BinaryWriter(stream, bigEndian);
        var charSize = encoding.GetByteCount("\0");
        var position = 0;
        foreach (Match match in MsbtTagFormatter.TagRegex().Matches(text))
        {
            writer.Write(encoding.GetBytes(ToNewline(text[position..match.Index])));
            TagFormatter.WriteTag(writer, match, encoding, charSize);
            position = match.Index + match.Length;
        }
        writer.Write(encoding.GetBytes(ToNewline(text[position..]) + "\0"));
        return stream.ToArray();
    }

    private string ToNewline(string text) => Newline == "\n" ? text : text.Replace("\r\n", "\n").Replace("\n", Newline);
}
