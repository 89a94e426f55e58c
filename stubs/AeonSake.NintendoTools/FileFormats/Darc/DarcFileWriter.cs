// Stand-in for AeonSake.NintendoTools.FileFormats.Darc (no registry serves it): DARC writer, written from the public format description.
using System.IO.Hashing;
using System.Text;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;

namespace AeonSake.NintendoTools.FileFormats.Darc;

/// <summary>Writes DARC archives in the model's byte order.</summary>
public sealed class DarcFileWriter
{
    /// <summary>Alignment of the file data; hash rules match the CRC-32 of the UTF-8 path below ".".</summary>
    public AlignmentTable Alignment { get; set; } = new();

    /// <summary>Writes the archive, adding the root "" and "." folders.</summary>
    public void Write(DarcFile file, Stream stream)
    {
        var encoding = file.BigEndian ? Encoding.BigEndianUnicode : Encoding.Unicode;
        var entries = new List<Entry>();
        var namesLength = 0;
        Add(new DarcDirectoryNode { Name = "", Children = [new DarcDirectoryNode { Name = ".", Children = file.Content }] }, 0, null);

        const int tableOffset = 0x1C;
        var tableEnd = tableOffset + entries.Count * 12 + namesLength;
        var position = (long)tableEnd;
        var dataOffset = -1L;
        foreach (var entry in entries.Where(e => e.Data is not null))
        {
            entry.Offset = AlignmentHelper.Align(position, Alignment.GetAlignment(entry.Path, Crc32.HashToUInt32(Encoding.UTF8.GetBytes(entry.Path))));
            if (dataOffset < 0) dataOffset = entry.Offset;
            position = entry.Offset + entry.Data!.Length;
        }

        using var writer = new BinaryWriter(stream, file.BigEndian);
        writer.Write("darc", Encoding.ASCII);
        writer.Write((ushort)0xFEFF);
        writer.Write((ushort)0x1C);
        writer.Write(0x01000000u);
        writer.Write((uint)position);
        writer.Write((uint)tableOffset);
        writer.Write((uint)(tableEnd - tableOffset));
        writer.Write((uint)(dataOffset < 0 ? tableEnd : dataOffset));
        foreach (var entry in entries)
        {
            writer.Write(entry.NameOffset | (entry.Data is null ? 0x01000000u : 0));
            writer.Write((uint)entry.Offset);
            writer.Write((uint)entry.Size);
        }
        foreach (var entry in entries) writer.WriteTerminated(entry.Name, encoding);
        foreach (var entry in entries.Where(e => e.Data is not null))
        {
            writer.Pad((int)(entry.Offset - writer.Position));
            writer.Write(entry.Data!);
        }

        void Add(IDarcNode node, int parent, string? parentPath)
        {
            var path = parentPath is null or "" or "." ? node.Name : $"{parentPath}/{node.Name}";
            var entry = new Entry { Name = node.Name, Path = parentPath is null ? "" : path, NameOffset = (uint)namesLength };
            namesLength += encoding.GetByteCount(node.Name + "\0");
            entries.Add(entry);
            if (node is DarcFileNode fileNode)
            {
                entry.Data = fileNode.Data;
                entry.Size = fileNode.Data.Length;
                return;
            }
            var index = entries.Count - 1;
            entry.Offset = parent;
            foreach (var child in ((DarcDirectoryNode)node).Children) Add(child, index, entry.Path);
            entry.Size = entries.Count;
        }
    }

    private sealed class Entry
    {
        public string Name = "";
        public string Path = "";
        public uint NameOffset;
        public long Offset;
        public long Size;
        public byte[]? Data;
    }
}
