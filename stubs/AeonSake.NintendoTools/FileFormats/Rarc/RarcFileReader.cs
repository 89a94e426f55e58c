// Stand-in for AeonSake.NintendoTools.FileFormats.Rarc (no registry serves it): RARC reader, written from the public format description.
using System.Text;
using BinaryReader = AeonSake.BinaryTools.BinaryReader;
using AeonSake.BinaryTools.Streams;

namespace AeonSake.NintendoTools.FileFormats.Rarc;

/// <summary>Reads RARC archives.</summary>
public sealed class RarcFileReader
{
    /// <summary>Whether the stream starts with the RARC magic; the position is kept.</summary>
    public static bool CanReadStatic(Stream stream) => stream.MatchAndReset("RARC"u8);

    /// <summary>Reads the whole archive.</summary>
    public RarcFile Read(Stream stream)
    {
        var reader = new BinaryReader(stream, true);
        reader.JumpTo(0xC);
        var dataStart = 0x20 + reader.ReadUInt32();
        reader.JumpTo(0x20);
        var directories = new (uint Name, int Count, int First)[reader.ReadUInt32()];
        var directoryStart = 0x20 + reader.ReadUInt32();
        var entries = new (uint Flags, uint Name, uint Offset, uint Size)[reader.ReadUInt32()];
        var entryStart = 0x20 + reader.ReadUInt32();
        reader.Skip(4);
        var stringStart = 0x20 + reader.ReadUInt32();

        reader.JumpTo(directoryStart);
        for (var i = 0; i < directories.Length; ++i)
        {
            reader.Skip(4);
            var name = reader.ReadUInt32();
            reader.Skip(2);
            directories[i] = (name, reader.ReadUInt16(), (int)reader.ReadUInt32());
        }
        reader.JumpTo(entryStart);
        for (var i = 0; i < entries.Length; ++i)
        {
            reader.Skip(4);
            var type = reader.ReadUInt32();
            entries[i] = (type >> 24, type & 0xFFFFFF, reader.ReadUInt32(), reader.ReadUInt32());
            reader.Skip(4);
        }

        return new RarcFile { RootNode = ReadDirectory(0) };

        string Name(uint offset) => reader.ReadTerminatedStringAt(stringStart + offset, Encoding.UTF8);

        RarcDirectoryNode ReadDirectory(int index)
        {
            var (name, count, first) = directories[index];
            var node = new RarcDirectoryNode { Name = Name(name) };
            foreach (var entry in entries.Skip(first).Take(count))
            {
                if ((entry.Flags & 0x02) != 0)
                {
                    if (Name(entry.Name) is not ("." or "..")) node.Children.Add(ReadDirectory((int)entry.Offset));
                    continue;
                }
                reader.JumpTo(dataStart + entry.Offset);
                var data = reader.ReadBytes((int)entry.Size);
                var preload = (PreloadType)(entry.Flags & 0x70);
                node.Children.Add(new RarcFileNode { Name = Name(entry.Name), Data = data, Preload = preload == 0 ? PreloadType.Mram : preload });
            }
            return node;
        }
    }
}
