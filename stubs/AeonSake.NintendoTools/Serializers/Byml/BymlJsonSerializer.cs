// Stand-in for AeonSake.NintendoTools.Serializers.Byml (no registry serves it): a read-only JSON view of a BYML document.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using AeonSake.NintendoTools.FileFormats.Byml;

namespace AeonSake.NintendoTools.Serializers.Byml;

/// <summary>Writes a BYML document as indented JSON. Keeps no state between calls, so one instance may be shared.</summary>
public sealed class BymlJsonSerializer
{
    /// <summary>Serializes the document to JSON text.</summary>
    public string Serialize(BymlFile file)
    {
        using var data = new MemoryStream();
        using (var writer = new Utf8JsonWriter(data, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
        {
            writer.WriteStartObject();
            writer.WriteBoolean("bigEndian", file.BigEndian);
            writer.WriteNumber("version", file.Version);
            writer.WritePropertyName("rootNode");
            WriteNode(writer, file.RootNode, new HashSet<IBymlNode>(ReferenceEqualityComparer.Instance));
            writer.WriteEndObject();
        }

        return Encoding.UTF8.GetString(data.ToArray());
    }

    /// <summary>Shared nodes are written at each place; a node inside itself is written as "(cycle)".</summary>
    private static void WriteNode(Utf8JsonWriter writer, IBymlNode node, HashSet<IBymlNode> parents)
    {
        if (!parents.Add(node))
        {
            writer.WriteStringValue("(cycle)");
            return;
        }

        switch (node)
        {
            case BymlMapNode<string> map:
                WriteMap(writer, map, key => key, parents);
                break;
            case BymlMapNode<uint> map:
                WriteMap(writer, map, key => key.ToString("x8"), parents);
                break;
            case BymlMapNode<ulong> map:
                WriteMap(writer, map, key => key.ToString("x16"), parents);
                break;
            case BymlArray array:
                writer.WriteStartArray();
                foreach (var child in array) WriteNode(writer, child, parents);
                writer.WriteEndArray();
                break;
            case BymlStringValue value: writer.WriteStringValue(value.Value); break;
            case BymlBoolValue value: writer.WriteBooleanValue(value.Value); break;
            case BymlInt32Value value: writer.WriteNumberValue(value.Value); break;
            case BymlUInt32Value value: writer.WriteNumberValue(value.Value); break;
            case BymlInt64Value value: writer.WriteNumberValue(value.Value); break;
            case BymlUInt64Value value: writer.WriteNumberValue(value.Value); break;
            case BymlSingleValue value: writer.WriteNumberValue(value.Value); break;
            case BymlDoubleValue value: writer.WriteNumberValue(value.Value); break;
            case BymlNullValue: writer.WriteNullValue(); break;
            case BymlBinaryData value: writer.WriteBase64StringValue(value.Value); break;
            case BymlAlignedBinaryData value:
                writer.WriteStartObject();
                writer.WriteNumber("alignment", value.Alignment);
                writer.WriteBase64String("value", value.Value);
                writer.WriteEndObject();
                break;
            case BymlPathData value:
                writer.WriteStartObject();
                writer.WriteNumber("positionX", value.PositionX);
                writer.WriteNumber("positionY", value.PositionY);
                writer.WriteNumber("positionZ", value.PositionZ);
                writer.WriteNumber("normalX", value.NormalX);
                writer.WriteNumber("normalY", value.NormalY);
                writer.WriteNumber("normalZ", value.NormalZ);
                writer.WriteEndObject();
                break;
            default:
                throw new InvalidDataException($"Unknown BYML node: {node.GetType()} (0x{node.Type:X2}).");
        }

        parents.Remove(node);
    }

    private static void WriteMap<TKey>(Utf8JsonWriter writer, BymlMapNode<TKey> map, Func<TKey, string> keyText,
        HashSet<IBymlNode> parents) where TKey : notnull
    {
        writer.WriteStartObject();
        foreach (var (key, child) in map)
        {
            writer.WritePropertyName(keyText(key));
            WriteNode(writer, child, parents);
        }

        writer.WriteEndObject();
    }
}
