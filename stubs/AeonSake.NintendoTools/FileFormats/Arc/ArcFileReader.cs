// Stand-in for AeonSake.NintendoTools.FileFormats.Arc (no registry serves it): U8 reader, written from the public format description.
using System.Text;
using BinaryReader = AeonSake.BinaryTools.BinaryReader;
using AeonSake.BinaryTools.Streams;

namespace AeonSake.NintendoTools.FileFormats.Arc;

/// <summary>Reads U8 archives.</summary>
public sealed class ArcFileReader
{
    /// <summary>Whether the stream starts with the U8 magic (55 AA 38 2D); the position is kept.</summary>
    public static bool CanReadStatic(Stream stream) => stream.MatchAndReset([0x55, 0xAA, 0x38, 0x2D]);

    /// <summary>Reads the whole archive.</summary>
    public ArcFile Read(Stream stream)
    {
        var reader = new BinaryReader(stream, true);
        reader.JumpTo(4);
        var nodeStart = reader.ReadUInt32();
        reader.JumpTo(nodeStart + 8);
        var nodes = new (uint Type, uint Offset, uint Size)[reader.ReadUInt32()];
        reader.JumpTo(nodeStart);
        for (var i = 0; i < nodes.Length; ++i) nodes[i] = (reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
        var stringStart = nodeStart + nodes.Length * 12;

        return new ArcFile { Content = Build(1, nodes.Length) };

        List<IArcNode> Build(int index, int end)
        {
            var children = new List<IArcNode>();
            for (; index < end; ++index)
            {
                var (type, offset, size) = nodes[index];
                var name = reader.ReadTerminatedStringAt(stringStart + (type & 0xFFFFFF), Encoding.UTF8);
                if (type >> 24 != 0)
                {
                    children.Add(new ArcDirectoryNode { Name = name, Children = Build(index + 1, (int)size) });
                    index = (int)size - 1;
                    continue;
                }
                reader.JumpTo(offset);
                children.Add(new ArcFileNode { Name = name, Data = reader.ReadBytes((int)size) });
            }
            return children;
        }
    }
}
