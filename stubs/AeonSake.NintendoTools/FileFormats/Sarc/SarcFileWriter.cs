// Stand-in for AeonSake.NintendoTools.FileFormats.Sarc (no registry serves it): SARC writer, written from the public format description.
using System.Globalization;
using System.Text;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;

namespace AeonSake.NintendoTools.FileFormats.Sarc;

/// <summary>Writes SARC archives (version 0x100) in the model's byte order.</summary>
public sealed class SarcFileWriter
{
    /// <summary>Alignment of the entry data.</summary>
    public AlignmentTable Alignment { get; set; } = new();

    /// <summary>Writes the archive; entries are sorted by name hash and "\" in names becomes "/".</summary>
    public void Write(SarcFile file, Stream stream)
    {
        var entries = file.Files.Select(f =>
        {
            var name = f.Name.Replace('\\', '/');
            uint hash = 0;
            var named = !(name.Length == 10 && name.StartsWith("0x") && uint.TryParse(name[2..], NumberStyles.HexNumber, null, out hash));
            if (named) hash = Hash(name, file.HashKey);
            var nameSize = named ? AlignmentHelper.Align(Encoding.UTF8.GetByteCount(name) + 1, 4) : 0;
            return (Name: name, Named: named, NameSize: nameSize, Hash: hash, f.Data, Alignment: Alignment.GetAlignment(name, hash));
        }).OrderBy(e => e.Hash).ToList();

        var namesStart = 0x20 + entries.Count * 16 + 8;
        var namesEnd = namesStart + entries.Sum(e => e.NameSize);
        var dataStart = AlignmentHelper.Align(namesEnd, entries.Select(e => e.Alignment).DefaultIfEmpty(1).Max());
        var starts = new long[entries.Count];
        var position = dataStart;
        for (var i = 0; i < entries.Count; ++i)
        {
            starts[i] = AlignmentHelper.Align(position, entries[i].Alignment);
            position = starts[i] + entries[i].Data.Length;
        }

        using var writer = new BinaryWriter(stream, file.BigEndian);
        writer.Write("SARC", Encoding.ASCII);
        writer.Write((ushort)0x14);
        writer.Write((ushort)0xFEFF);
        writer.Write((uint)position);
        writer.Write((uint)dataStart);
        writer.Write((ushort)0x100);
        writer.Write((ushort)0);

        writer.Write("SFAT", Encoding.ASCII);
        writer.Write((ushort)0xC);
        writer.Write((ushort)entries.Count);
        writer.Write(file.HashKey);
        var nameOffset = 0L;
        for (var i = 0; i < entries.Count; ++i)
        {
            writer.Write(entries[i].Hash);
            writer.Write(entries[i].Named ? 0x01000000 | (uint)(nameOffset / 4) : 0u);
            writer.Write((uint)(starts[i] - dataStart));
            writer.Write((uint)(starts[i] - dataStart + entries[i].Data.Length));
            nameOffset += entries[i].NameSize;
        }

        writer.Write("SFNT", Encoding.ASCII);
        writer.Write((ushort)8);
        writer.Write((ushort)0);
        foreach (var entry in entries.Where(e => e.Named))
        {
            writer.WriteTerminated(entry.Name, Encoding.UTF8);
            writer.Align(4);
        }

        for (var i = 0; i < entries.Count; ++i)
        {
            writer.Pad((int)(starts[i] - writer.Position));
            writer.Write(entries[i].Data);
        }
    }

    private static uint Hash(string name, uint key)
    {
        var hash = 0u;
        foreach (var b in Encoding.UTF8.GetBytes(name)) hash = hash * key + b;
        return hash;
    }
}
