// Stand-in for AeonSake.NintendoTools.FileFormats.Narc (no registry serves it): NARC reader, written from the public format description.
using System.Text;
using BinaryReader = AeonSake.BinaryTools.BinaryReader;
using AeonSake.BinaryTools.Streams;

namespace AeonSake.NintendoTools.FileFormats.Narc;

/// <summary>Reads NARC archives (FATB, FNTB, FIMG; either byte order).</summary>
public sealed class NarcFileReader
{
    /// <summary>Whether the stream starts with the NARC magic; the position is kept.</summary>
    public static bool CanReadStatic(Stream stream) => stream.MatchAndReset("NARC"u8);

    /// <summary>Reads the whole archive.</summary>
    public NarcFile Read(Stream stream)
    {
        var reader = new BinaryReader(stream);
        reader.JumpTo(4);
        reader.BigEndian = reader.ReadByte() == 0xFF;
        reader.JumpTo(0x14);
        var fntStart = 0x10 + reader.ReadUInt32();
        var fat = new (uint Start, uint End)[reader.ReadUInt32()];
        for (var i = 0; i < fat.Length; ++i) fat[i] = (reader.ReadUInt32(), reader.ReadUInt32());
        reader.JumpTo(fntStart + 4);
        var imageStart = fntStart + reader.ReadUInt32() + 8;
        var fnt = fntStart + 8;
        reader.JumpTo(fnt);
        reader.JumpTo(fnt + reader.ReadUInt32());
        var hasFileNames = reader.ReadByte() != 0;

        return new NarcFile
        {
            BigEndian = reader.BigEndian,
            HasFileNames = hasFileNames,
            Content = hasFileNames ? ReadDirectory(0) : Enumerable.Range(0, fat.Length).Select(i => (INarcNode)new NarcFileNode { Data = Data(i) }).ToList(),
        };

        byte[] Data(int id)
        {
            reader.JumpTo(imageStart + fat[id].Start);
            return reader.ReadBytes((int)(fat[id].End - fat[id].Start));
        }

        List<INarcNode> ReadDirectory(int id)
        {
            reader.JumpTo(fnt + id * 8);
            var offset = reader.ReadUInt32();
            int fileId = reader.ReadUInt16();
            reader.JumpTo(fnt + offset);
            var entries = new List<(string Name, int DirectoryId)>();
            for (var type = reader.ReadByte(); type != 0; type = reader.ReadByte())
            {
                var name = reader.ReadString(type & 0x7F, Encoding.UTF8);
                entries.Add((name, type < 0x80 ? -1 : reader.ReadUInt16() & 0xFFF));
            }
            return entries.Select(e => e.DirectoryId < 0
                ? (INarcNode)new NarcFileNode { Name = e.Name, Data = Data(fileId++) }
                : new NarcDirectoryNode { Name = e.Name, Children = ReadDirectory(e.DirectoryId) }).ToList();
        }
    }
}
