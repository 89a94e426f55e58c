// Stand-in for AeonSake.NintendoTools.FileFormats.Msbp (no registry serves it): reads MSBP project files,
// written from the public format description.
using BinaryReader = AeonSake.BinaryTools.BinaryReader;
using AeonSake.NintendoTools.FileFormats.Msbt.Sections;

namespace AeonSake.NintendoTools.FileFormats.Msbp;

/// <summary>Reads MSBP (MsgPrjBn) files.</summary>
public sealed class MsbpFileReader
{
    /// <summary>Reads an MSBP file from the stream.</summary>
    public MsbpFile Read(Stream stream)
    {
        using var reader = new BinaryReader(stream);
        var (bigEndian, encoding, version, blocks) = LmsBlocks.ReadHeader(reader);
        var file = new MsbpFile { BigEndian = bigEndian, Version = version, EncodingType = encoding };

        var colorNames = new Dictionary<int, string>();
        var attributeNames = new Dictionary<int, string>();
        var styleNames = new Dictionary<int, string>();
        var attributeLists = new List<string[]>();
        var attributeListIndexes = new List<int>();
        var groups = new List<(int Id, string Name, ushort[] Tags)>();
        var tags = new List<(string Name, ushort[] Parameters)>();
        var parameters = new List<(string Name, ValueType Type, ushort[] Items)>();
        var listItems = new List<string>();

        LmsBlocks.ReadBlocks(reader, blocks, (type, start, blockSize) =>
        {
            switch (type)
            {
                case "CLR1":
                    file.Colors = ReadArray(reader.ReadInt32(), () => new MsbpColor
                    {
                        Red = reader.ReadByte(), Green = reader.ReadByte(), Blue = reader.ReadByte(), Alpha = reader.ReadByte()
                    });
                    break;
                case "CLB1":
                    colorNames = LmsBlocks.ReadLabels(reader, start, out _);
                    break;
                case "ATI2":
                    file.Attributes = ReadArray(reader.ReadInt32(), () =>
                    {
                        var attribute = new MsbpAttribute { Type = (ValueType)reader.ReadByte() };
                        reader.Skip(1);
                        attributeListIndexes.Add(reader.ReadUInt16());
                        attribute.Offset = reader.ReadInt32();
                        return attribute;
                    });
                    break;
                case "ALB1":
                    attributeNames = LmsBlocks.ReadLabels(reader, start, out _);
                    break;
                case "ALI2":
                    foreach (var offset in ReadArray(reader.ReadInt32(), reader.ReadUInt32))
                    {
                        var listStart = start + offset;
                        reader.JumpTo(listStart);
                        var names = ReadArray(reader.ReadInt32(), reader.ReadUInt32);
                        attributeLists.Add([.. names.Select(o => reader.ReadTerminatedStringAt(listStart + o))]);
                    }
                    break;
                case "TGG2":
                    var groupIndex = 0;
                    foreach (var offset in ReadOffsets(reader))
                    {
                        reader.JumpTo(start + offset);
                        var id = version >= 4 ? reader.ReadUInt16() : groupIndex;
                        var indexes = ReadArray(reader.ReadUInt16(), reader.ReadUInt16);
                        groups.Add((id, reader.ReadTerminatedString(), indexes));
                        ++groupIndex;
                    }
                    break;
                case "TAG2":
                    foreach (var offset in ReadOffsets(reader))
                    {
                        reader.JumpTo(start + offset);
                        var indexes = ReadArray(reader.ReadUInt16(), reader.ReadUInt16);
                        tags.Add((reader.ReadTerminatedString(), indexes));
                    }
                    break;
                case "TGP2":
                    foreach (var offset in ReadOffsets(reader))
                    {
                        reader.JumpTo(start + offset);
                        var parameterType = (ValueType)reader.ReadByte();
                        ushort[] items = [];
                        if (parameterType == ValueType.Enum)
                        {
                            reader.Skip(1);
                            items = ReadArray(reader.ReadUInt16(), reader.ReadUInt16);
                        }
                        parameters.Add((reader.ReadTerminatedString(), parameterType, items));
                    }
                    break;
                case "TGL2":
                    listItems.AddRange(ReadOffsets(reader).Select(o => reader.ReadTerminatedStringAt(start + o)));
                    break;
                case "SYL3":
                    file.Styles = ReadArray(reader.ReadInt32(), () => new MsbpStyle
                    {
                        RegionWidth = reader.ReadInt32(), LineNumber = reader.ReadInt32(), FontIndex = reader.ReadInt32(), BaseColorIndex = reader.ReadInt32()
                    });
                    break;
                case "SLB1":
                    styleNames = LmsBlocks.ReadLabels(reader, start, out _);
                    break;
                case "CTI1":
                    file.SourceFiles = [.. ReadArray(reader.ReadInt32(), reader.ReadUInt32).Select(o => reader.ReadTerminatedStringAt(start + o))];
                    break;
            }
        });

        for (var i = 0; i < file.Colors.Length; ++i) file.Colors[i].Name = colorNames.GetValueOrDefault(i);
        for (var i = 0; i < file.Attributes.Length; ++i)
        {
            var attribute = file.Attributes[i];
            attribute.Name = attributeNames.GetValueOrDefault(i, string.Empty);
            if (attribute.Type == ValueType.Enum) attribute.EnumValues = attributeLists[attributeListIndexes[i]];
        }
        for (var i = 0; i < file.Styles.Length; ++i) file.Styles[i].Name = styleNames.GetValueOrDefault(i, string.Empty);

        file.TagGroups = groups.ToDictionary(g => g.Id, g => new MsbpTagGroup
        {
            Name = g.Name,
            Tags = [.. g.Tags.Select(t => new MsbpTag
            {
                Name = tags[t].Name,
                Parameters = [.. tags[t].Parameters.Select(p => new MsbpTagParameter
                {
                    Name = parameters[p].Name,
                    Type = parameters[p].Type,
                    EnumValues = parameters[p].Type == ValueType.Enum ? [.. parameters[p].Items.Select(item => listItems[item])] : null
                })]
            })]
        });
        return file;
    }

    private static T[] ReadArray<T>(int count, Func<T> read)
    {
        var items = new T[count];
        for (var i = 0; i < count; ++i) items[i] = read();
        return items;
    }

    /// <summary>Reads a 16-bit count, 2 bytes of padding and that many 32-bit offsets.</summary>
    private static uint[] ReadOffsets(BinaryReader reader)
    {
        var count = reader.ReadUInt16();
        reader.Skip(2);
        return ReadArray(count, reader.ReadUInt32);
    }
}
