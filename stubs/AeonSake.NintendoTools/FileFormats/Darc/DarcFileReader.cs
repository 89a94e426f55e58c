// Stand-in for AeonSake.NintendoTools.FileFormats.Darc (no registry serves it): DARC reader, written from the public format description.
using System.IO.Hashing;
using System.Text;
using BinaryReader = AeonSake.BinaryTools.BinaryReader;
using AeonSake.BinaryTools.Streams;

namespace AeonSake.NintendoTools.FileFormats.Darc;

/// <summary>Reads DARC archives (either byte order).</summary>
public sealed class DarcFileReader
{
    /// <summary>Whether the stream starts with the darc magic; the position is kept.</summary>
    public static bool CanReadStatic(Stream stream) => stream.MatchAndReset("darc"u8);

    /// <summary>Reads the whole archive.</summary>
    public DarcFile Read(Stream stream)
    {
        var entries = ReadTable(stream, out var bigEndian, out _);
        var reader = new BinaryReader(stream);
        var root = Build(1, (int)entries[0].Size);
        return new DarcFile { BigEndian = bigEndian, Content = root is [DarcDirectoryNode { Name: "." } dot] ? dot.Children : root };

        List<IDarcNode> Build(int index, int end)
        {
            var nodes = new List<IDarcNode>();
            for (; index < end; ++index)
            {
                var entry = entries[index];
                if (entry.IsDirectory)
                {
                    nodes.Add(new DarcDirectoryNode { Name = entry.Name, Children = Build(index + 1, (int)entry.Size) });
                    index = (int)entry.Size - 1;
                    continue;
                }
                reader.JumpTo(entry.Offset);
                nodes.Add(new DarcFileNode { Name = entry.Name, Data = reader.ReadBytes((int)entry.Size) });
            }
            return nodes;
        }
    }

    /// <summary>Checks every file against the alignment table; hash rules match the CRC-32 of the UTF-8 path below ".".</summary>
    public static List<AlignmentInfo> CheckAlignmentStatic(Stream stream, AlignmentTable table)
    {
        var entries = ReadTable(stream, out _, out var dataOffset);
        var files = new List<(string, int, long, long)>();
        var ends = new Stack<(int End, string Path)>();
        for (var i = 0; i < entries.Length; ++i)
        {
            while (ends.Count > 0 && ends.Peek().End <= i) ends.Pop();
            var parent = ends.Count == 0 ? "" : ends.Peek().Path;
            var path = i < 2 ? "" : parent.Length == 0 ? entries[i].Name : $"{parent}/{entries[i].Name}";
            if (entries[i].IsDirectory) ends.Push(((int)entries[i].Size, path));
            else files.Add((path, table.GetAlignment(path, Crc32.HashToUInt32(Encoding.UTF8.GetBytes(path))), entries[i].Offset, entries[i].Offset + entries[i].Size));
        }
        return AlignmentHelper.Check(files, dataOffset);
    }

    private static (string Name, bool IsDirectory, long Offset, long Size)[] ReadTable(Stream stream, out bool bigEndian, out long dataOffset)
    {
        var reader = new BinaryReader(stream);
        reader.JumpTo(4);
        bigEndian = reader.BigEndian = reader.ReadByte() == 0xFE;
        reader.JumpTo(0x10);
        var tableOffset = reader.ReadUInt32();
        reader.JumpTo(0x18);
        dataOffset = reader.ReadUInt32();

        reader.JumpTo(tableOffset + 8);
        var count = (int)reader.ReadUInt32();
        var namesStart = tableOffset + count * 12;
        var raw = new (uint Name, uint Offset, uint Size)[count];
        reader.JumpTo(tableOffset);
        for (var i = 0; i < count; ++i) raw[i] = (reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());

        var encoding = bigEndian ? Encoding.BigEndianUnicode : Encoding.Unicode;
        return raw.Select(e => (reader.ReadTerminatedStringAt(namesStart + (e.Name & 0xFFFFFF), encoding), (e.Name & 0x01000000) != 0, (long)e.Offset, (long)e.Size)).ToArray();
    }
}
