// Stand-in for AeonSake.NintendoTools.FileFormats.Arc (no registry serves it): U8 writer, written from the public format description.
using System.Text;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;

namespace AeonSake.NintendoTools.FileFormats.Arc;

/// <summary>Writes U8 archives; the data starts and every file is aligned to 32 bytes.</summary>
public sealed class ArcFileWriter
{
    /// <summary>Writes the archive, adding the unnamed root folder.</summary>
    public void Write(ArcFile file, Stream stream)
    {
        // Nodes in depth-first order: a folder holds its parent index and the index after its last descendant.
        var nodes = new List<(bool IsDirectory, int NameOffset, long Offset, long Size, byte[]? Data)>();
        using var strings = new MemoryStream();
        Add(new ArcDirectoryNode { Children = file.Content }, 0);

        var headerSize = nodes.Count * 12 + strings.Length;
        var position = AlignmentHelper.Align(0x20 + headerSize, 32);
        var dataOffset = position;
        for (var i = 0; i < nodes.Count; ++i)
        {
            if (nodes[i].Data is null) continue;
            nodes[i] = nodes[i] with { Offset = position };
            position = AlignmentHelper.Align(position + nodes[i].Size, 32);
        }

        using var writer = new BinaryWriter(stream, true);
        writer.Write([0x55, 0xAA, 0x38, 0x2D]);
        writer.Write(0x20u);
        writer.Write((uint)headerSize);
        writer.Write((uint)dataOffset);
        writer.Pad(16);
        foreach (var node in nodes)
        {
            writer.Write((uint)((node.IsDirectory ? 1 << 24 : 0) | node.NameOffset));
            writer.Write((uint)node.Offset);
            writer.Write((uint)node.Size);
        }
        writer.Write(strings.ToArray());
        foreach (var node in nodes.Where(n => n.Data is not null))
        {
            writer.Pad((int)(node.Offset - writer.Position));
            writer.Write(node.Data!);
        }

        void Add(IArcNode node, int parent)
        {
            var index = nodes.Count;
            var nameOffset = (int)strings.Length;
            strings.Write(Encoding.UTF8.GetBytes(node.Name + "\0"));
            if (node is ArcFileNode fileNode)
            {
                nodes.Add((false, nameOffset, 0, fileNode.Data.Length, fileNode.Data));
                return;
            }
            nodes.Add((true, nameOffset, parent, 0, null));
            foreach (var child in ((ArcDirectoryNode)node).Children) Add(child, index);
            nodes[index] = nodes[index] with { Size = nodes.Count };
        }
    }
}
