// Stand-in for AeonSake.NintendoTools.FileFormats.Msbt.Sections (no registry serves it): the LMS file header, blocks and
// label hash tables shared by MSBT and MSBP, written from the public format description.
using System.Text;
using BinaryReader = AeonSake.BinaryTools.BinaryReader;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;

namespace AeonSake.NintendoTools.FileFormats.Msbt.Sections;

/// <summary>Block names and the label hash of LMS files (MSBT, MSBP).</summary>
public static class LmsBlocks
{
    /// <summary>Message labels.</summary>
    public const string Labels = "LBL1";

    /// <summary>Message attributes.</summary>
    public const string Attributes = "ATR1";

    /// <summary>Message style indexes.</summary>
    public const string Styles = "TSY1";

    /// <summary>Message texts.</summary>
    public const string Texts = "TXT2";

    /// <summary>The hash-table bucket of a label.</summary>
    public static int GetLabelGroup(string label, int groups)
    {
        uint hash = 0;
        foreach (var c in label) hash = hash * 0x492 + c;
        return (int)(hash % (uint)groups);
    }

    internal static (bool BigEndian, MsbtEncoding Encoding, byte Version, int Blocks) ReadHeader(BinaryReader reader)
    {
        reader.Skip(8);
        reader.BigEndian = false;
        reader.BigEndian = reader.ReadUInt16() == 0xFFFE;
        reader.Skip(2);
        var encoding = (MsbtEncoding)reader.ReadByte();
        var version = reader.ReadByte();
        var blocks = reader.ReadUInt16();
        reader.Skip(16);
        return (reader.BigEndian, encoding, version, blocks);
    }

    /// <summary>Calls read with each block's type, data start and size, then moves to the next block.</summary>
    internal static void ReadBlocks(BinaryReader reader, int blocks, Action<string, long, uint> read)
    {
        for (var i = 0; i < blocks; ++i)
        {
            var type = reader.ReadString(4, Encoding.ASCII);
            var size = reader.ReadUInt32();
            reader.Skip(8);
            var start = reader.Position;
            read(type, start, size);
            reader.JumpTo(start + size);
            reader.Align(16);
        }
    }

    /// <summary>Reads a label hash table: item index to label.</summary>
    internal static Dictionary<int, string> ReadLabels(BinaryReader reader, long start, out int groups)
    {
        var labels = new Dictionary<int, string>();
        groups = reader.ReadInt32();
        for (var i = 0; i < groups; ++i)
        {
            reader.JumpTo(start + 4 + i * 8);
            var count = reader.ReadInt32();
            reader.JumpTo(start + reader.ReadUInt32());
            for (var j = 0; j < count; ++j)
            {
                var name = reader.ReadString(reader.ReadByte());
                labels[reader.ReadInt32()] = name;
            }
        }
        return labels;
    }

    internal static void WriteHeader(BinaryWriter writer, string magic, MsbtEncoding encoding, byte version, int blocks)
    {
        writer.Write(magic, Encoding.ASCII);
        writer.Write((ushort)0xFEFF);
        writer.Write((ushort)0);
        writer.Write((byte)encoding);
        writer.Write(version);
        writer.Write((ushort)blocks);
        writer.Write((ushort)0);
        writer.Write((uint)0);
        writer.Pad(10);
    }

    /// <summary>Writes a block header, the data from write, the block size, and 0xAB padding to 16 bytes.</summary>
    internal static void WriteBlock(BinaryWriter writer, string type, Action write)
    {
        writer.Write(type, Encoding.ASCII);
        var sizePosition = writer.Position;
        writer.Pad(12);
        var start = writer.Position;
        write();
        var end = writer.Position;
        writer.JumpTo(sizePosition);
        writer.Write((uint)(end - start));
        writer.JumpTo(end);
        writer.Align(16, 0xAB);
    }

    /// <summary>Writes a label hash table for labels indexed by position.</summary>
    internal static void WriteLabels(BinaryWriter writer, IReadOnlyList<string> labels, int groups)
    {
        var buckets = new List<int>[groups];
        for (var i = 0; i < groups; ++i) buckets[i] = [];
        for (var i = 0; i < labels.Count; ++i) buckets[GetLabelGroup(labels[i], groups)].Add(i);

        writer.Write((uint)groups);
        var offset = 4 + groups * 8;
        foreach (var bucket in buckets)
        {
            writer.Write((uint)bucket.Count);
            writer.Write((uint)offset);
            offset += bucket.Sum(i => Encoding.UTF8.GetByteCount(labels[i]) + 5);
        }
        foreach (var i in buckets.SelectMany(bucket => bucket))
        {
            var bytes = Encoding.UTF8.GetBytes(labels[i]);
            writer.Write((byte)bytes.Length);
            writer.Write(bytes);
            writer.Write((uint)i);
        }
    }

    internal static Encoding GetEncoding(MsbtEncoding encoding, bool bigEndian) => encoding switch
    {
        MsbtEncoding.Utf8 => new UTF8Encoding(false),
        MsbtEncoding.Utf16 => new UnicodeEncoding(bigEndian, false),
        _ => new UTF32Encoding(bigEndian, false)
    };
}
