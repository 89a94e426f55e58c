// Stand-in for AeonSake.NintendoTools.FileFormats.Sarc (no registry serves it): SARC reader, written from the public format description.
using BinaryReader = AeonSake.BinaryTools.BinaryReader;
using AeonSake.BinaryTools.Streams;

namespace AeonSake.NintendoTools.FileFormats.Sarc;

/// <summary>Reads SARC archives (version 0x100, either byte order).</summary>
public sealed class SarcFileReader
{
    /// <summary>Whether the stream starts with the SARC magic; the position is kept.</summary>
    public static bool CanReadStatic(Stream stream) => stream.MatchAndReset("SARC"u8);

    /// <summary>Reads the whole archive.</summary>
    public SarcFile Read(Stream stream)
    {
        var entries = ReadTable(stream, out var file, out _);
        var reader = new BinaryReader(stream);
        foreach (var entry in entries)
        {
            reader.JumpTo(entry.Start);
            file.Files.Add(new SarcContent { Name = entry.Name, Data = reader.ReadBytes((int)(entry.End - entry.Start)) });
        }
        return file;
    }

    /// <summary>Checks every entry against the alignment table.</summary>
    public static List<AlignmentInfo> CheckAlignmentStatic(Stream stream, AlignmentTable table)
    {
        var entries = ReadTable(stream, out _, out var dataOffset);
        return AlignmentHelper.Check(entries.Select(e => (e.Name, table.GetAlignment(e.Name, e.Hash), e.Start, e.End)), dataOffset);
    }

    private static List<(string Name, uint Hash, long Start, long End)> ReadTable(Stream stream, out SarcFile file, out long dataOffset)
    {
        var reader = new BinaryReader(stream);
        reader.JumpTo(6);
        reader.BigEndian = reader.ReadByte() == 0xFE;
        reader.JumpTo(0xC);
        dataOffset = reader.ReadUInt32();
        reader.JumpTo(0x1A);
        int count = reader.ReadUInt16();
        file = new SarcFile { BigEndian = reader.BigEndian, HashKey = reader.ReadUInt32() };

        var nodes = new (uint Hash, uint Attributes, long Start, long End)[count];
        for (var i = 0; i < count; ++i) nodes[i] = (reader.ReadUInt32(), reader.ReadUInt32(), dataOffset + reader.ReadUInt32(), dataOffset + reader.ReadUInt32());

        var namesStart = reader.Position + 8;
        return nodes.Select(n => (n.Attributes >> 24 == 0 ? $"0x{n.Hash:X8}" : reader.ReadTerminatedStringAt(namesStart + (n.Attributes & 0xFFFFFF) * 4), n.Hash, n.Start, n.End)).ToList();
    }
}
