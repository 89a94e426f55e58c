// Stand-in for AeonSake.NintendoTools.FileFormats.Byml (no registry serves it): reads BYML v1-v7
// (header "BY"/"YB", key and string tables, containers, hash maps, values), written from the public format description.
using BinaryReader = AeonSake.BinaryTools.BinaryReader;

namespace AeonSake.NintendoTools.FileFormats.Byml;

/// <summary>Reads BYML documents. Keeps no state between calls, so one instance may be shared.</summary>
public sealed class BymlFileReader
{
    /// <summary>Whether the stream starts with a BYML header; the position is restored.</summary>
    public static bool CanReadStatic(Stream stream)
    {
        var position = stream.Position;
        Span<byte> header = stackalloc byte[4];
        var length = stream.ReadAtLeast(header, 4, false);
        stream.Position = position;
        if (length < 4) return false;
        int version;
        if (header[0] == 'B' && header[1] == 'Y') version = header[2] << 8 | header[3];
        else if (header[0] == 'Y' && header[1] == 'B') version = header[3] << 8 | header[2];
        else return false;
        return version is >= 1 and <= 7;
    }

    /// <summary>Reads a BYML document from the stream. Nodes at one offset are read once and shared.</summary>
    public BymlFile Read(Stream stream)
    {
        using var reader = new BinaryReader(stream);

        reader.BigEndian = reader.ReadByte() == 'B';
        reader.Skip(1);
        var version = reader.ReadUInt16();
        var keyTableOffset = reader.ReadUInt32();
        var stringTableOffset = reader.ReadUInt32();
        var pathTableOffset = version == 1 ? reader.ReadUInt32() : 0;
        var rootOffset = reader.ReadUInt32();

        var context = new Context(reader, version, ReadStringTable(reader, keyTableOffset),
            ReadStringTable(reader, stringTableOffset), ReadPathTable(reader, pathTableOffset));
        var file = new BymlFile { BigEndian = reader.BigEndian, Version = version };
        if (rootOffset != 0)
        {
            reader.JumpTo(rootOffset);
            file.RootNode = ReadReferenced(context, reader.ReadByte(), rootOffset);
        }

        return file;
    }

    private sealed record Context(BinaryReader Reader, int Version, string[] Keys, string[] Strings, BymlPathData[] Paths)
    {
        public Dictionary<long, IBymlNode> Nodes { get; } = [];
    }

    private static int ReadUInt24(BinaryReader reader)
    {
        var bytes = reader.ReadBytes(3);
        return reader.BigEndian ? bytes[0] << 16 | bytes[1] << 8 | bytes[2] : bytes[2] << 16 | bytes[1] << 8 | bytes[0];
    }

    private static long[] ReadTableOffsets(BinaryReader reader, uint offset)
    {
        reader.JumpTo(offset + 1);
        var count = ReadUInt24(reader);
        var offsets = new long[count];
        for (var i = 0; i < count; ++i) offsets[i] = offset + reader.ReadUInt32();
        return offsets;
    }

    private static string[] ReadStringTable(BinaryReader reader, uint offset)
    {
        if (offset == 0) return [];
        return ReadTableOffsets(reader, offset).Select(o => reader.ReadTerminatedStringAt(o)).ToArray();
    }

    private static BymlPathData[] ReadPathTable(BinaryReader reader, uint offset)
    {
        if (offset == 0) return [];
        return ReadTableOffsets(reader, offset).Select(o =>
        {
            reader.JumpTo(o);
            return new BymlPathData
            {
                PositionX = reader.ReadSingle(), PositionY = reader.ReadSingle(), PositionZ = reader.ReadSingle(),
                NormalX = reader.ReadSingle(), NormalY = reader.ReadSingle(), NormalZ = reader.ReadSingle()
            };
        }).ToArray();
    }

    /// <summary>Reads the node of the given type whose 32-bit value field is at position.</summary>
    private static IBymlNode ReadNode(Context context, byte type, long position)
    {
        context.Reader.JumpTo(position);
        var value = context.Reader.ReadUInt32();
        return type switch
        {
            BymlNodeTypes.String => new BymlStringValue { Value = context.Strings[value] },
            BymlNodeTypes.Path when context.Version == 1 => context.Paths[value],
            BymlNodeTypes.Bool => new BymlBoolValue { Value = value != 0 },
            BymlNodeTypes.Int32 => new BymlInt32Value { Value = (int)value },
            BymlNodeTypes.Single => new BymlSingleValue { Value = BitConverter.UInt32BitsToSingle(value) },
            BymlNodeTypes.UInt32 => new BymlUInt32Value { Value = value },
            BymlNodeTypes.Null => new BymlNullValue(),
            _ => ReadReferenced(context, type, value)
        };
    }

    /// <summary>Reads the node stored at offset (containers, 64-bit values, binary data), once per offset.</summary>
    private static IBymlNode ReadReferenced(Context context, byte type, long offset)
    {
        if (context.Nodes.TryGetValue(offset, out var node)) return node;
        var reader = context.Reader;
        reader.JumpTo(offset);
        switch (type)
        {
            case BymlNodeTypes.Int64:
                return context.Nodes[offset] = new BymlInt64Value { Value = reader.ReadInt64() };
            case BymlNodeTypes.UInt64:
                return context.Nodes[offset] = new BymlUInt64Value { Value = reader.ReadUInt64() };
            case BymlNodeTypes.Double:
                return context.Nodes[offset] = new BymlDoubleValue { Value = reader.ReadDouble() };
            case BymlNodeTypes.Binary:
                return context.Nodes[offset] = new BymlBinaryData { Value = reader.ReadBytes(reader.ReadInt32()) };
            case BymlNodeTypes.AlignedBinary:
            {
                var size = reader.ReadInt32();
                var alignment = reader.ReadInt32();
                return context.Nodes[offset] = new BymlAlignedBinaryData { Alignment = alignment, Value = reader.ReadBytes(size) };
            }
        }

        reader.Skip(1);
        var count = ReadUInt24(reader);
        var start = offset + 4;
        switch (type)
        {
            case BymlNodeTypes.Array:
            {
                var array = new BymlArray();
                context.Nodes[offset] = array;
                var types = reader.ReadBytes(count);
                var values = start + AlignmentHelper.Align(count, 4);
                for (var i = 0; i < count; ++i) array.Add(ReadNode(context, types[i], values + i * 4));
                return array;
            }
            case BymlNodeTypes.Dictionary:
                return ReadDictionary(context, new BymlDictionary(count), offset, start, count);
            case BymlNodeTypes.RemappedDictionary:
                return ReadDictionary(context, new BymlRemappedDictionary(), offset, start, count);
            case BymlNodeTypes.HashMap32:
                return ReadHashMap(context, new BymlHashMap32(), offset, start, count, 4, () => reader.ReadUInt32());
            case BymlNodeTypes.RemappedHashMap32:
                return ReadHashMap(context, new BymlRemappedHashMap32(), offset, start, count, 4, () => reader.ReadUInt32());
            case BymlNodeTypes.HashMap64:
                return ReadHashMap(context, new BymlHashMap64(), offset, start, count, 8, () => reader.ReadUInt64());
            case BymlNodeTypes.RemappedHashMap64:
                return ReadHashMap(context, new BymlRemappedHashMap64(), offset, start, count, 8, () => reader.ReadUInt64());
            default:
                throw new InvalidDataException($"Unknown BYML node type 0x{type:X2} at 0x{offset:X8}.");
        }
    }

    /// <summary>Entries: 24-bit key index, 8-bit type, 32-bit value.</summary>
    private static IBymlNode ReadDictionary(Context context, BymlMapNode<string> dictionary, long offset, long start, int count)
    {
        context.Nodes[offset] = dictionary;
        for (var i = 0; i < count; ++i)
        {
            var entry = start + i * 8;
            context.Reader.JumpTo(entry);
            var key = context.Keys[ReadUInt24(context.Reader)];
            var type = context.Reader.ReadByte();
            dictionary[key] = ReadNode(context, type, entry + 4);
        }

        return dictionary;
    }

    /// <summary>Entries: hash (keySize bytes), 32-bit value; then one type byte per entry.</summary>
    private static IBymlNode ReadHashMap<TKey>(Context context, BymlMapNode<TKey> map, long offset, long start, int count,
        int keySize, Func<TKey> readKey) where TKey : notnull
    {
        context.Nodes[offset] = map;
        var entrySize = keySize + 4;
        context.Reader.JumpTo(start + count * entrySize);
        var types = context.Reader.ReadBytes(count);
        for (var i = 0; i < count; ++i)
        {
            var entry = start + i * entrySize;
            context.Reader.JumpTo(entry);
            map[readKey()] = ReadNode(context, types[i], entry + keySize);
        }

        return map;
    }
}
