// Stand-in for AeonSake.NintendoTools.FileFormats.Rarc (no registry serves it): RARC writer, written from the public format description.
using System.Text;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;

namespace AeonSake.NintendoTools.FileFormats.Rarc;

/// <summary>Writes RARC archives; file ids equal entry indices, data is grouped MRAM, ARAM, DVD and aligned to 32.</summary>
public sealed class RarcFileWriter
{
    /// <summary>Writes the archive.</summary>
    public void Write(RarcFile file, Stream stream)
    {
        // Folders in breadth-first order (0 is the root) with the index of their parent.
        var directories = new List<(RarcDirectoryNode Node, int Parent)> { (file.RootNode, -1) };
        for (var i = 0; i < directories.Count; ++i) directories.AddRange(directories[i].Node.Children.OfType<RarcDirectoryNode>().Select(d => (d, i)));

        var strings = new Dictionary<string, int>();
        using var stringTable = new MemoryStream();
        int String(string value)
        {
            if (strings.TryGetValue(value, out var offset)) return offset;
            strings[value] = offset = (int)stringTable.Length;
            stringTable.Write(Encoding.UTF8.GetBytes(value + "\0"));
            return offset;
        }
        String(".");
        String("..");

        // Entries of each folder: its children, then "." and "..".
        var entries = new List<(string Name, int Flags, RarcFileNode? File, int Directory)>();
        var firstEntries = new int[directories.Count];
        for (var i = 0; i < directories.Count; ++i)
        {
            firstEntries[i] = entries.Count;
            foreach (var child in directories[i].Node.Children)
            {
                if (child is RarcFileNode fileNode) entries.Add((child.Name, 0x01 | (int)fileNode.Preload | Compression(fileNode.Data), fileNode, 0));
                else entries.Add((child.Name, 0x02, null, directories.FindIndex(d => d.Node == child)));
            }
            entries.Add((".", 0x02, null, i));
            entries.Add(("..", 0x02, null, directories[i].Parent));
        }

        var offsets = new Dictionary<RarcFileNode, long>();
        var sizes = new long[3];
        var dataLength = 0L;
        foreach (var (preload, group) in new[] { PreloadType.Mram, PreloadType.Aram, PreloadType.Dvd }.Select((p, g) => (p, g)))
        {
            foreach (var fileNode in entries.Where(e => e.File?.Preload == preload).Select(e => e.File!))
            {
                offsets[fileNode] = dataLength;
                dataLength += AlignmentHelper.Align(fileNode.Data.Length, 32);
            }
            sizes[group] = dataLength - sizes.Sum();
        }

        foreach (var entry in entries) String(entry.Name);
        foreach (var (node, _) in directories) String(node.Name);
        var entryOffset = AlignmentHelper.Align(0x20 + directories.Count * 16, 32);
        var stringOffset = AlignmentHelper.Align(entryOffset + entries.Count * 20, 32);
        var stringSize = AlignmentHelper.Align(stringTable.Length, 32);
        var dataOffset = stringOffset + stringSize;

        using var writer = new BinaryWriter(stream, true);
        writer.Write("RARC", Encoding.ASCII);
        writer.Write((uint)(0x20 + dataOffset + dataLength));
        writer.Write(0x20u);
        writer.Write((uint)dataOffset);
        writer.Write((uint)dataLength);
        foreach (var size in sizes) writer.Write((uint)size);

        writer.Write((uint)directories.Count);
        writer.Write(0x20u);
        writer.Write((uint)entries.Count);
        writer.Write((uint)entryOffset);
        writer.Write((uint)stringSize);
        writer.Write((uint)stringOffset);
        writer.Write((ushort)entries.Count);
        writer.Write((byte)1);
        writer.Pad(5);

        for (var i = 0; i < directories.Count; ++i)
        {
            var name = directories[i].Node.Name;
            writer.Write(i == 0 ? "ROOT" : name.ToUpperInvariant().PadRight(4)[..4], Encoding.ASCII);
            writer.Write((uint)String(name));
            writer.Write(Hash(name));
            writer.Write((ushort)(directories[i].Node.Children.Count + 2));
            writer.Write((uint)firstEntries[i]);
        }
        writer.Pad((int)(0x20 + entryOffset - writer.Position));

        for (var i = 0; i < entries.Count; ++i)
        {
            var (name, flags, fileNode, directory) = entries[i];
            writer.Write((ushort)(fileNode is null ? 0xFFFF : i));
            writer.Write(Hash(name));
            writer.Write((uint)(flags << 24 | String(name)));
            writer.Write(fileNode is null ? (uint)directory : (uint)offsets[fileNode]);
            writer.Write(fileNode is null ? 0x10u : (uint)fileNode.Data.Length);
            writer.Write(0u);
        }
        writer.Pad((int)(0x20 + stringOffset - writer.Position));
        writer.Write(stringTable.ToArray());
        writer.Pad((int)(0x20 + dataOffset - writer.Position));

        foreach (var (fileNode, _) in offsets.OrderBy(o => o.Value))
        {
            writer.Write(fileNode.Data);
            writer.Align(32);
        }
    }

    private static int Compression(byte[] data) => data.AsSpan().StartsWith("Yaz0"u8) ? 0x84 : data.AsSpan().StartsWith("Yay0"u8) ? 0x04 : 0;

    private static ushort Hash(string name)
    {
        ushort hash = 0;
        foreach (var b in Encoding.UTF8.GetBytes(name)) hash = (ushort)(hash * 3 + b);
        return hash;
    }
}
