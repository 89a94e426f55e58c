// Stand-in for AeonSake.NintendoTools.FileFormats.Msbt (no registry serves it): reads MSBT files (LBL1, ATR1, TSY1,
// TXT2), written from the public format description.
using System.Globalization;
using System.Text;
using BinaryReader = AeonSake.BinaryTools.BinaryReader;
using AeonSake.BinaryTools.Streams;
using AeonSake.NintendoTools.FileFormats.Msbt.Sections;
using ValueType = AeonSake.NintendoTools.FileFormats.Msbp.ValueType;

namespace AeonSake.NintendoTools.FileFormats.Msbt;

/// <summary>Reads MSBT (MsgStdBn) files; control tags become text through <see cref="TagFormatter"/>.</summary>
public sealed class MsbtFileReader
{
    /// <summary>The ATR1 layout; without it attributes are not read.</summary>
    public IReadOnlyList<MsbtAttributeInfo> Attributes { get; set; } = [];

    /// <summary>Formats control tags.</summary>
    public MsbtTagFormatter TagFormatter { get; set; } = new([]);

    /// <summary>Whether the stream starts with the MSBT magic; the position is kept.</summary>
    public static bool CanReadStatic(Stream stream) => stream.MatchAndReset("MsgStdBn"u8);

    /// <summary>Reads an MSBT file from the stream.</summary>
    public MsbtFile Read(Stream stream)
    {
        using var reader = new BinaryReader(stream);
        var (bigEndian, encodingType, version, blocks) = LmsBlocks.ReadHeader(reader);
        var file = new MsbtFile { BigEndian = bigEndian, EncodingType = encodingType, Version = version };
        var encoding = LmsBlocks.GetEncoding(encodingType, bigEndian);
        var charSize = encoding.GetByteCount("\0");

        var labels = new Dictionary<int, string>();
        var attributes = new List<Dictionary<string, object?>>();
        var styles = new List<int>();
        var texts = new List<string>();

        LmsBlocks.ReadBlocks(reader, blocks, (type, start, size) =>
        {
            switch (type)
            {
                case LmsBlocks.Labels:
                    labels = LmsBlocks.ReadLabels(reader, start, out var groups);
                    file.LabelGroups = groups;
                    break;
                case LmsBlocks.Attributes:
                    file.HasAttributes = true;
                    var count = reader.ReadInt32();
                    file.AttributeSize = reader.ReadInt32();
                    for (var i = 0; i < count; ++i) attributes.Add(ReadAttributes(reader, start, start + 8 + i * file.AttributeSize, file.AttributeSize, encoding));
                    break;
                case LmsBlocks.Styles:
                    file.HasStyles = true;
                    for (var i = 0; i < size / 4; ++i) styles.Add(reader.ReadInt32());
                    break;
                case LmsBlocks.Texts:
                    var offsets = new uint[reader.ReadInt32()];
                    for (var i = 0; i < offsets.Length; ++i) offsets[i] = reader.ReadUInt32();
                    foreach (var offset in offsets)
                    {
                        reader.JumpTo(start + offset);
                        texts.Add(ReadText(reader, encoding, charSize));
                    }
                    break;
            }
        });

        for (var i = 0; i < texts.Count; ++i)
        {
            var message = new MsbtMessage
            {
                Label = labels.GetValueOrDefault(i, i.ToString(CultureInfo.InvariantCulture)),
                Text = texts[i],
                StyleIndex = i < styles.Count ? styles[i] : 0
            };
            if (i < attributes.Count)
            {
                foreach (var (name, value) in attributes[i]) message.AttributeData[name] = value;
            }
            file.Messages.Add(message);
        }
        return file;
    }

    private Dictionary<string, object?> ReadAttributes(BinaryReader reader, long blockStart, long entryStart, int size, Encoding encoding)
    {
        var data = new Dictionary<string, object?>();
        var offset = 0;
        foreach (var attribute in Attributes)
        {
            if (offset + attribute.Size > size) break;
            reader.JumpTo(entryStart + offset);
            offset += attribute.Size;
            data[attribute.Name] = attribute.Type switch
            {
                ValueType.SByte => reader.ReadSByte(),
                ValueType.UInt16 => reader.ReadUInt16(),
                ValueType.Int16 => reader.ReadInt16(),
                ValueType.UInt32 => reader.ReadUInt32(),
                ValueType.Int32 => reader.ReadInt32(),
                ValueType.Float => reader.ReadSingle(),
                ValueType.String => reader.ReadTerminatedStringAt(blockStart + reader.ReadUInt32(), encoding),
                ValueType.Enum => reader.ReadByte() is var index && index < attribute.EnumValues.Count
                    ? attribute.EnumValues[index]
                    : index.ToString(CultureInfo.InvariantCulture),
                _ => (object)reader.ReadByte()
            };
        }
        return data;
    }

    private string ReadText(BinaryReader reader, Encoding encoding, int charSize)
    {
        var text = new StringBuilder();
        var chunk = new MemoryStream();
        while (true)
        {
            var raw = reader.ReadBytes(charSize);
            uint unit = 0;
            for (var i = 0; i < charSize; ++i) unit = unit << 8 | raw[reader.BigEndian ? i : charSize - 1 - i];
            if (unit is not (0 or 0xE or 0xF))
            {
                chunk.Write(raw);
                continue;
            }
            text.Append(encoding.GetString(chunk.GetBuffer(), 0, (int)chunk.Length));
            chunk.SetLength(0);
            if (unit == 0) return text.ToString();
            text.Append(TagFormatter.ReadTag(reader, unit == 0xF, encoding, charSize));
        }
    }
}
