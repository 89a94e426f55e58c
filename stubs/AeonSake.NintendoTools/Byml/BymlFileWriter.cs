// Stand-in for AeonSake.NintendoTools.FileFormats.Byml (no registry serves it): writes BYML v1-v7
// (sorted key and string tables, containers, hash maps, values), written from the public format description.
using System.Text;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;
using AeonSake.NintendoTools.Utils;

namespace AeonSake.NintendoTools.FileFormats.Byml;

/// <summary>Writes BYML documents. Keeps no state between calls, so one instance may be shared.</summary>
public sealed class BymlFileWriter
{
    /// <summary>Writes the document to the stream. A node reached twice is written once and referenced twice.</summary>
    public void Write(BymlFile file, Stream stream)
    {
        var keys = new SortedSet<string>(Utf8StringComparer.Instance);
        var strings = new SortedSet<string>(Utf8StringComparer.Instance);
        var paths = new List<BymlPathData>();
        Collect(file.RootNode, keys, strings, paths, new HashSet<IBymlNode>(ReferenceEqualityComparer.Instance));

        var data = new MemoryStream();
        using var writer = new BinaryWriter(data, file.BigEndian);
        var context = new Context(writer, file.Version,
            keys.Select((key, i) => (key, i)).ToDictionary(p => p.key, p => p.i),
            strings.Select((value, i) => (value, i)).ToDictionary(p => p.value, p => p.i),
            paths.Select((path, i) => (path, i)).ToDictionary(p => p.path, p => p.i));

        writer.Write((ushort)0x4259); // "BY" big-endian, "YB" little-endian
        writer.Write((ushort)file.Version);
        writer.Pad(file.Version == 1 ? 16 : 12);
        var keyTableOffset = WriteTable(writer, BymlNodeTypes.StringTable, keys.Select(k => Encoding.UTF8.GetBytes(k + "\0")).ToList());
        var stringTableOffset = WriteTable(writer, BymlNodeTypes.StringTable, strings.Select(s => Encoding.UTF8.GetBytes(s + "\0")).ToList());
        var pathTableOffset = WriteTable(writer, BymlNodeTypes.PathTable, paths.Select(PathBytes(writer)).ToList());
        var rootOffset = WriteNode(context, file.RootNode);

        writer.JumpTo(4);
        writer.Write(keyTableOffset);
        writer.Write(stringTableOffset);
        if (file.Version == 1) writer.Write(pathTableOffset);
        writer.Write(rootOffset);
        data.WriteTo(stream);
    }

    private sealed record Context(BinaryWriter Writer, int Version, Dictionary<string, int> Keys,
        Dictionary<string, int> Strings, Dictionary<BymlPathData, int> Paths)
    {
        public Dictionary<IBymlNode, uint> Offsets { get; } = new(ReferenceEqualityComparer.Instance);
    }

    private static void Collect(IBymlNode node, SortedSet<string> keys, SortedSet<string> strings, List<BymlPathData> paths,
        HashSet<IBymlNode> visited)
    {
        if (!visited.Add(node)) return;
        switch (node)
        {
            case BymlStringValue value:
                strings.Add(value.Value);
                break;
            case BymlPathData path:
                paths.Add(path);
                break;
            case BymlMapNode<string> dictionary:
                keys.UnionWith(dictionary.Keys);
                break;
        }

        if (node is not IBymlContainerNode container) return;
        foreach (IBymlNode child in container) Collect(child, keys, strings, paths, visited);
    }

    private static void WriteUInt24(BinaryWriter writer, int value)
    {
        byte[] bytes = [(byte)(value >> 16), (byte)(value >> 8), (byte)value];
        if (!writer.BigEndian) Array.Reverse(bytes);
        writer.Write(bytes);
    }

    private static Func<BymlPathData, byte[]> PathBytes(BinaryWriter writer) => path =>
    {
        using var data = new MemoryStream();
        using var pathWriter = new BinaryWriter(data, writer.BigEndian);
        foreach (var value in (float[])[path.PositionX, path.PositionY, path.PositionZ, path.NormalX, path.NormalY, path.NormalZ])
            pathWriter.Write(value);
        return data.ToArray();
    };

    /// <summary>Writes a table node (type, count, count+1 relative offsets, entries) and returns its offset, or 0 when empty.</summary>
    private static uint WriteTable(BinaryWriter writer, byte type, List<byte[]> entries)
    {
        if (entries.Count == 0) return 0;
        var offset = (uint)writer.Position;
        writer.Write(type);
        WriteUInt24(writer, entries.Count);
        var position = 4 + 4 * (entries.Count + 1);
        foreach (var entry in entries)
        {
            writer.Write(position);
            position += entry.Length;
        }

        writer.Write(position);
        foreach (var entry in entries) writer.Write(entry);
        writer.Align(4);
        return offset;
    }

    /// <summary>Returns the 32-bit value field of the node, writing referenced nodes at the end of the data first.</summary>
    private static uint WriteNode(Context context, IBymlNode node)
    {
        switch (node)
        {
            case BymlStringValue value: return (uint)context.Strings[value.Value];
            case BymlBoolValue value: return value.Value ? 1u : 0u;
            case BymlInt32Value value: return (uint)value.Value;
            case BymlSingleValue value: return BitConverter.SingleToUInt32Bits(value.Value);
            case BymlUInt32Value value: return value.Value;
            case BymlNullValue: return 0;
            case BymlPathData path when context.Version == 1: return (uint)context.Paths[path];
            case BymlPathData: throw new InvalidDataException("BYML path nodes can only be written in version 1.");
        }

        if (context.Offsets.TryGetValue(node, out var offset)) return offset;
        var writer = context.Writer;
        writer.JumpTo(writer.BaseStream.Length);
        writer.Align(4);
        if (node is BymlAlignedBinaryData aligned)
        {
            var alignment = Math.Max(aligned.Alignment, 1);
            writer.Pad((int)((alignment - (writer.Position + 8) % alignment) % alignment));
        }

        offset = (uint)writer.Position;
        context.Offsets[node] = offset;
        switch (node)
        {
            case BymlInt64Value value: writer.Write(value.Value); break;
            case BymlUInt64Value value: writer.Write(value.Value); break;
            case BymlDoubleValue value: writer.Write(value.Value); break;
            case BymlBinaryData value:
                writer.Write(value.Value.Length);
                writer.Write(value.Value);
                break;
            case BymlAlignedBinaryData value:
                writer.Write(value.Value.Length);
                writer.Write(value.Alignment);
                writer.Write(value.Value);
                break;
            case BymlArray array:
                writer.Write(array.Type);
                WriteUInt24(writer, array.Count);
                foreach (var child in array) writer.Write(child.Type);
                writer.Align(4);
                writer.Pad(4 * array.Count);
                WriteValues(context, array, offset + 4 + (uint)AlignmentHelper.Align(array.Count, 4), 4, 0);
                break;
            case BymlMapNode<string> dictionary:
            {
                var keys = dictionary.Keys.OrderBy(key => context.Keys[key]).ToList();
                writer.Write(dictionary.Type);
                WriteUInt24(writer, keys.Count);
                foreach (var key in keys)
                {
                    WriteUInt24(writer, context.Keys[key]);
                    writer.Write(dictionary[key].Type);
                    writer.Write(0);
                }

                WriteValues(context, keys.Select(key => dictionary[key]).ToList(), offset + 4, 8, 4);
                break;
            }
            case BymlMapNode<uint> map:
                WriteHashMap(context, map, offset, 4, key => writer.Write(key));
                break;
            case BymlMapNode<ulong> map:
                WriteHashMap(context, map, offset, 8, key => writer.Write(key));
                break;
            default:
                throw new InvalidDataException($"Unknown BYML node: {node.GetType()} (0x{node.Type:X2}).");
        }

        return offset;
    }

    /// <summary>Entries sorted by hash: hash (keySize bytes), 32-bit value; then one type byte per entry.</summary>
    private static void WriteHashMap<TKey>(Context context, BymlMapNode<TKey> map, uint offset, int keySize, Action<TKey> writeKey)
        where TKey : notnull
    {
        var writer = context.Writer;
        var keys = map.Keys.Order().ToList();
        writer.Write(map.Type);
        WriteUInt24(writer, keys.Count);
        foreach (var key in keys)
        {
            writeKey(key);
            writer.Write(0);
        }

        foreach (var key in keys) writer.Write(map[key].Type);
        writer.Align(4);
        WriteValues(context, keys.Select(key => map[key]).ToList(), offset + 4, (uint)keySize + 4, (uint)keySize);
    }

    /// <summary>Fills the value fields of the children, which start at first + i * stride + skip.</summary>
    private static void WriteValues(Context context, List<IBymlNode> children, uint first, uint stride, uint skip)
    {
        for (var i = 0; i < children.Count; ++i)
        {
            var value = WriteNode(context, children[i]);
            context.Writer.JumpTo(first + i * stride + skip);
            context.Writer.Write(value);
        }
    }
}
