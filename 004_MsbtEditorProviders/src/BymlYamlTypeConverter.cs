/*
 * Converts BYML node trees to tagged YAML and back. Writing happens in two passes:
 * BuildReferenceMap walks the tree to find nodes reached more than once, then WriteNode emits each
 * node with a type tag such as "!map32" or "!s32". The first occurrence of a shared container or
 * binary node gets an anchor, and later occurrences get an alias. Reading starts at ReadNode,
 * which dispatches on the current parser event and tag. Each reader registers its anchor in a
 * dictionary shared across the whole read, so a later alias resolves to the same node instance.
 */
using System.IO;
using AeonSake.NintendoTools.FileFormats.Byml;
using MsbtEditor.Core;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.TypeInspectors;

namespace MsbtEditor.Providers;

internal sealed partial class BymlYamlTypeConverter : YamlTypeConverter<IBymlNode>
{
    /// <summary>
    /// Starts each read with a fresh anchor table, so aliases resolve only within one document.
    /// "rootNode" is the first segment of the path shown in error messages, e.g.
    /// "rootNode.items[2]".
    /// </summary>
    public override object? ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
    {
        return ReadNode(parser, new Dictionary<string, IBymlNode>(), "rootNode");
    }

    /// <summary>
    /// The reference map must be complete before writing starts. WriteNode decides whether to
    /// anchor a node when it first meets it, and at that point it cannot know whether the node
    /// appears again later.
    /// </summary>
    public override void WriteYaml(IEmitter emitter, IBymlNode? value, Type type, ObjectSerializer serializer)
    {
        var referenceMap = new HashSet<IBymlNode>();
        // The empty set records every node visited; referenceMap collects only the nodes visited a
        // second time.
        BuildReferenceMap(value!, [], referenceMap);
        WriteNode(emitter, value!, referenceMap, new Dictionary<IBymlNode, string>());
    }

    /// <summary>
    /// Depth-first walk. If a node is already in seenNodes, it goes into map and its children are
    /// not walked again. This keeps the walk finite when a container contains itself, and avoids
    /// repeating subtrees that appear more than once. Nodes are matched by how the HashSet compares
    /// them.
    /// </summary>
    private static void BuildReferenceMap(IBymlNode node, HashSet<IBymlNode> seenNodes, HashSet<IBymlNode> map)
    {
        // HashSet.Add returns false for a node already present, which is what marks it as shared.
        if (!seenNodes.Add(node))
        {
            map.Add(node);
            return;
        }

        // Only containers are walked. Leaf values can still land in the map when reached twice,
        // but only BymlBinaryData among the leaves is written with an anchor.
        if (node is not IBymlContainerNode container)
        {
            return;
        }

        foreach (IBymlNode child in container)
        {
            BuildReferenceMap(child, seenNodes, map);
        }
    }

    /// <summary>
    /// Recursive writer dispatched on the concrete node type. Containers and path or aligned-binary
    /// nodes go through the Emit...StartOrAnchor helpers. When a helper returns true, it has
    /// already written an alias and the body must be skipped. Otherwise the mapping or sequence has
    /// been opened and the body must be closed with the matching End call. writtenAnchors holds the
    /// anchor names assigned so far, in document order.
    /// </summary>
    private static void WriteNode(IEmitter emitter, IBymlNode node, HashSet<IBymlNode> referenceMap,
        Dictionary<IBymlNode, string> writtenAnchors)
    {
        switch (node)
        {
            case BymlHashMap32 hashMap32:
                if (EmitMappingStartOrAnchor(emitter, hashMap32, "!map32", referenceMap, writtenAnchors))
                {
                    return;
                }

                // Hash keys are written as zero-padded lowercase hex, so key 255 becomes
                // "000000ff". ReadHashMap32 parses these keys back.
                foreach ((uint key, IBymlNode child) in hashMap32)
                {
                    emitter.EmitMappingKey(key.ToString("x8"));
                    WriteNode(emitter, child, referenceMap, writtenAnchors);
                }

                emitter.EmitMappingEnd();
                return;

            case BymlHashMap64 hashMap64:
                if (EmitMappingStartOrAnchor(emitter, hashMap64, "!map64", referenceMap, writtenAnchors))
                {
                    return;
                }

                foreach ((ulong key, IBymlNode child) in hashMap64)
                {
                    // The 64-bit variant pads to 16 hex digits, so 255 becomes "00000000000000ff".
                    emitter.EmitMappingKey(key.ToString("x16"));
                    WriteNode(emitter, child, referenceMap, writtenAnchors);
                }

                emitter.EmitMappingEnd();
                return;

            // Remapped maps are written like plain hash maps. Only the tag differs, and on reading
            // the tag selects the remapped type.
            case BymlRemappedHashMap32 remappedHashMap32:
                if (EmitMappingStartOrAnchor(emitter, remappedHashMap32, "!rmap32", referenceMap, writtenAnchors))
                {
                    return;
                }

                foreach ((uint key, IBymlNode child) in remappedHashMap32)
                {
                    emitter.EmitMappingKey(key.ToString("x8"));
                    WriteNode(emitter, child, referenceMap, writtenAnchors);
                }

                emitter.EmitMappingEnd();
                return;

            case BymlRemappedHashMap64 remappedHashMap64:
                if (EmitMappingStartOrAnchor(emitter, remappedHashMap64, "!rmap64", referenceMap, writtenAnchors))
                {
                    return;
                }

                foreach ((ulong key, IBymlNode child) in remappedHashMap64)
                {
                    emitter.EmitMappingKey(key.ToString("x16"));
                    WriteNode(emitter, child, referenceMap, writtenAnchors);
                }

                emitter.EmitMappingEnd();
                return;

            // String values are written inline every time, even when shared. Reading them back
            // gives separate instances rather than one shared node.
            case BymlStringValue stringValue:
                emitter.EmitScalar(stringValue.Value, "!str");
                return;

            // The six float fields are written as untagged scalars under fixed key names. ReadPath
            // matches these names case-insensitively and parses each value as a float.
            case BymlPathData pathData:
                if (EmitMappingStartOrAnchor(emitter, pathData, "!path", referenceMap, writtenAnchors))
                {
                    return;
                }

                // Key order here only affects layout. ReadPath accepts the keys in any order and
                // leaves absent ones at their default values.
                emitter.EmitMappingKey("positionX");
                emitter.EmitScalar(pathData.PositionX);
                emitter.EmitMappingKey("positionY");
                emitter.EmitScalar(pathData.PositionY);
                emitter.EmitMappingKey("positionZ");
                emitter.EmitScalar(pathData.PositionZ);
                emitter.EmitMappingKey("normalX");
                emitter.EmitScalar(pathData.NormalX);
                emitter.EmitMappingKey("normalY");
                emitter.EmitScalar(pathData.NormalY);
                emitter.EmitMappingKey("normalZ");
                emitter.EmitScalar(pathData.NormalZ);
                emitter.EmitMappingEnd();
                return;

            // Unaligned binary data is written as a single "!bin" base64 scalar rather than a
            // mapping. ReadValue handles that form, and ReadBinary handles the mapping form used
            // for aligned data.
            case BymlBinaryData binaryData:
                EmitScalarOrAnchor(emitter, binaryData, referenceMap, writtenAnchors);
                return;

            case BymlAlignedBinaryData alignedBinaryData:
                if (EmitMappingStartOrAnchor(emitter, alignedBinaryData, "!bin", referenceMap, writtenAnchors))
                {
                    return;
                }

                // Having an "alignment" key is what makes ReadBinary build a BymlAlignedBinaryData
                // instead of a BymlBinaryData.
                emitter.EmitMappingKey("alignment");
                emitter.EmitScalar(alignedBinaryData.Alignment);
                emitter.EmitMappingKey("value");
                // ForcePlain keeps the base64 text unquoted so it reads back as the same string.
                emitter.EmitScalar(Convert.ToBase64String(alignedBinaryData.Value), ScalarStyle.ForcePlain);
                emitter.EmitMappingEnd();
                return;

            // Arrays carry no tag. ReadNode maps any sequence to BymlArray.
            case BymlArray arrayNode:
                if (EmitSequenceStartOrAnchor(emitter, arrayNode, referenceMap, writtenAnchors))
                {
                    return;
                }

                foreach (IBymlNode child in arrayNode)
                {
                    WriteNode(emitter, child, referenceMap, writtenAnchors);
                }

                emitter.EmitSequenceEnd();
                return;

            case BymlDictionary dictionaryNode:
            {
                // A hash dictionary gets "!hdict". A plain dictionary is written untagged, because
                // ReadNode treats an untagged mapping as a plain dictionary.
                string? tagName = dictionaryNode is BymlHashDictionary ? "!hdict" : null;
                if (EmitMappingStartOrAnchor(emitter, dictionaryNode, tagName, referenceMap, writtenAnchors))
                {
                    return;
                }

                foreach ((string key, IBymlNode child) in dictionaryNode)
                {
                    emitter.EmitMappingKey(key);
                    WriteNode(emitter, child, referenceMap, writtenAnchors);
                }

                emitter.EmitMappingEnd();
                return;
            }

            case BymlRemappedDictionary remappedDictionaryNode:
                if (EmitMappingStartOrAnchor(emitter, remappedDictionaryNode, "!rdict", referenceMap, writtenAnchors))
                {
                    return;
                }

                foreach ((string key, IBymlNode child) in remappedDictionaryNode)
                {
                    emitter.EmitMappingKey(key);
                    WriteNode(emitter, child, referenceMap, writtenAnchors);
                }

                emitter.EmitMappingEnd();
                return;

            case BymlBoolValue boolValue:
                emitter.EmitScalar(boolValue.Value, "!bool");
                return;

            case BymlInt32Value int32Value:
                emitter.EmitScalar(int32Value.Value, "!s32");
                return;

            case BymlSingleValue singleValue:
                emitter.EmitScalar(singleValue.Value, "!f32");
                return;

            case BymlUInt32Value uint32Value:
                emitter.EmitScalar(uint32Value.Value, "!u32");
                return;

            case BymlInt64Value int64Value:
                emitter.EmitScalar(int64Value.Value, "!s64");
                return;

            case BymlUInt64Value uint64Value:
                emitter.EmitScalar(uint64Value.Value, "!u64");
                return;

            case BymlDoubleValue doubleValue:
                emitter.EmitScalar(doubleValue.Value, "!f64");
                return;

            // Written as an empty plain scalar tagged "!null". ReadValue ignores the scalar text
            // for this tag.
            case BymlNullValue:
                emitter.EmitScalar(string.Empty, "!null", ScalarStyle.ForcePlain);
                return;

            // Any node type not matched above stops the write, and the message includes the node's
            // type byte in hex.
            default:
                throw new InvalidDataException($"Unknown node type: {node.GetType()} (0x{node.Type:X2})");
        }
    }

    /// <summary>
    /// Returns true only when an alias was written in place of the node. If the node is not shared,
    /// it opens the mapping without an anchor, and with no tag when tagName is null. On a shared
    /// node's first visit, it assigns an anchor, opens the mapping with it and returns false so the
    /// caller writes the body.
    /// </summary>
    private static bool EmitMappingStartOrAnchor(IEmitter emitter, IBymlNode node, string? tagName,
        HashSet<IBymlNode> referenceMap, Dictionary<IBymlNode, string> writtenAnchors)
    {
        if (!referenceMap.Contains(node))
        {
            if (tagName == null)
            {
                emitter.EmitMappingStart();
            }
            else
            {
                emitter.EmitMappingStart(tagName);
            }

            return false;
        }

        // A node already in writtenAnchors was written earlier, so only an alias to that earlier
        // anchor is needed here.
        if (writtenAnchors.TryGetValue(node, out string? anchorName))
        {
            emitter.EmitAnchorAlias(anchorName);
            return true;
        }

        // Names are numbered by first appearance, so the first shared node becomes "ref1" and the
        // next "ref2". The count always matches the number of anchors assigned so far.
        anchorName = $"ref{writtenAnchors.Count + 1}";
        writtenAnchors.Add(node, anchorName);
        emitter.EmitMappingStart(anchorName, tagName);
        return false;
    }

    /// <summary>
    /// Same alias-or-open logic as EmitMappingStartOrAnchor, but for sequences, which are always
    /// untagged.
    /// </summary>
    private static bool EmitSequenceStartOrAnchor(IEmitter emitter, IBymlNode node, HashSet<IBymlNode> referenceMap,
        Dictionary<IBymlNode, string> writtenAnchors)
    {
        if (!referenceMap.Contains(node))
        {
            emitter.EmitSequenceStart();
            return false;
        }

        if (writtenAnchors.TryGetValue(node, out string? anchorName))
        {
            emitter.EmitAnchorAlias(anchorName);
            return true;
        }

        anchorName = $"ref{writtenAnchors.Count + 1}";
        writtenAnchors.Add(node, anchorName);
        emitter.EmitSequenceStart(anchorName, null);
        return false;
    }

    /// <summary>
    /// Binary data has no body to skip, so this writes the whole tagged scalar itself: plain,
    /// anchored on the first visit of a shared node, or as an alias on later visits.
    /// </summary>
    private static void EmitScalarOrAnchor(IEmitter emitter, BymlBinaryData node, HashSet<IBymlNode> referenceMap,
        Dictionary<IBymlNode, string> writtenAnchors)
    {
        if (!referenceMap.Contains(node))
        {
            emitter.EmitScalar(Convert.ToBase64String(node.Value), "!bin", ScalarStyle.ForcePlain);
            return;
        }

        if (writtenAnchors.TryGetValue(node, out string? anchorName))
        {
            emitter.EmitAnchorAlias(anchorName);
            return;
        }

        anchorName = $"ref{writtenAnchors.Count + 1}";
        writtenAnchors.Add(node, anchorName);
        emitter.EmitScalar(Convert.ToBase64String(node.Value), anchorName, "!bin", ScalarStyle.ForcePlain);
    }

    /// <summary>
    /// The path argument is used only to build error messages. It grows as ".key" for mapping
    /// entries and "[i]" for sequence items.
    /// </summary>
    private static IBymlNode ReadNode(IParser parser, Dictionary<string, IBymlNode> anchors, string path)
    {
        switch (parser.Current)
        {
            // The alias event is consumed before the lookup, so on success the parser is already
            // past it. The anchor must have been registered earlier in the read, by a node defined
            // before this point or by a container that encloses this alias.
            case AnchorAlias anchorAlias:
                parser.MoveNext();
                if (!anchors.TryGetValue(anchorAlias.Value.Value, out IBymlNode? anchorNode))
                {
                    throw new YamlException(
                        $"Failed to parse YAML anchor \"{anchorAlias.Value.Value}\". Make sure the anchor is defined before it is used: {path}");
                }

                return anchorNode;

            // An untagged mapping is read as a plain string-keyed dictionary.
            case MappingStart mappingStart when mappingStart.Tag.IsEmpty:
                return ReadDictionary(parser, false, anchors, path);

            case MappingStart mappingStart:
                // Tags are compared case-insensitively, and several spellings are accepted: "!map"
                // means "!map32", and "!bin" or "!binary" both read binary data.
                return mappingStart.Tag.Value.ToLower() switch
                {
                    "!map" or "!map32" => ReadHashMap32(parser, false, anchors, path),
                    "!map64" => ReadHashMap64(parser, false, anchors, path),
                    "!rmap32" => ReadHashMap32(parser, true, anchors, path),
                    "!rmap64" => ReadHashMap64(parser, true, anchors, path),
                    "!dict" => ReadDictionary(parser, false, anchors, path),
                    "!rdict" => ReadDictionary(parser, true, anchors, path),
                    "!hdict" => ReadHashDictionary(parser, anchors, path),
                    "!bin" or "!binary" => ReadBinary(parser, anchors, path),
                    "!path" => ReadPath(parser, anchors, path),
                    _ => throw new YamlException(
                        $"Unrecognized tag \"{mappingStart.Tag.Value}\" for mapping: {path}"),
                };

            case SequenceStart:
                return ReadArray(parser, anchors, path);

            // Every scalar value needs a type tag, because the tag alone decides the BYML value
            // type.
            case Scalar scalar when scalar.Tag.IsEmpty:
                throw new YamlException($"Missing type tag for value node: {path}");

            case Scalar:
                return ReadValue(parser, anchors, path);

            default:
                throw new YamlException($"Unexpected YAML event \"{parser.Current}\": {path}");
        }
    }

    /// <summary>
    /// The anchor is registered before the entries are read. An alias inside the map to this same
    /// anchor then resolves to this instance. Registering through Dictionary.Add throws if the
    /// anchor name was already used in this read.
    /// </summary>
    private static IBymlNode ReadHashMap32(IParser parser, bool remapped, Dictionary<string, IBymlNode> anchors,
        string path)
    {
        IDictionary<uint, IBymlNode> hashMap = !remapped ? new BymlHashMap32() : new BymlRemappedHashMap32();
        MappingStart mappingStart = parser.Consume<MappingStart>();
        if (!mappingStart.Anchor.IsEmpty)
        {
            anchors.Add(mappingStart.Anchor.Value, (IBymlNode)hashMap);
        }

        while (!parser.TryConsume<MappingEnd>())
        {
            Scalar key = parser.Consume<Scalar>();
            // The path uses the raw key text, so an error names the key exactly as written in the
            // YAML.
            string keyPath = path + "." + key.Value;
            uint hashKey = ParseHashKey<uint>(key, keyPath);
            IBymlNode value = ReadNode(parser, anchors, keyPath);
            hashMap.Add(hashKey, value);
        }

        return (IBymlNode)hashMap;
    }

    /// <summary>
    /// Same flow as ReadHashMap32, but with 64-bit keys.
    /// </summary>
    private static IBymlNode ReadHashMap64(IParser parser, bool remapped, Dictionary<string, IBymlNode> anchors,
        string path)
    {
        IDictionary<ulong, IBymlNode> hashMap = !remapped ? new BymlHashMap64() : new BymlRemappedHashMap64();
        MappingStart mappingStart = parser.Consume<MappingStart>();
        if (!mappingStart.Anchor.IsEmpty)
        {
            anchors.Add(mappingStart.Anchor.Value, (IBymlNode)hashMap);
        }

        while (!parser.TryConsume<MappingEnd>())
        {
            Scalar key = parser.Consume<Scalar>();
            string keyPath = path + "." + key.Value;
            ulong hashKey = ParseHashKey<ulong>(key, keyPath);
            IBymlNode value = ReadNode(parser, anchors, keyPath);
            hashMap.Add(hashKey, value);
        }

        return (IBymlNode)hashMap;
    }

    /// <summary>
    /// Registers the anchor before reading items, for the same reason as the map readers.
    /// </summary>
    private static BymlArray ReadArray(IParser parser, Dictionary<string, IBymlNode> anchors, string path)
    {
        BymlArray array = [];
        SequenceStart sequenceStart = parser.Consume<SequenceStart>();
        if (!sequenceStart.Anchor.IsEmpty)
        {
            anchors.Add(sequenceStart.Anchor.Value, array);
        }

        int index = 0;
        while (!parser.TryConsume<SequenceEnd>())
        {
            // The index exists only for error paths: the third item of "rootNode.list" is reported
            // as "rootNode.list[2]".
            IBymlNode value = ReadNode(parser, anchors, $"{path}[{index++}]");
            array.Add(value);
        }

        return array;
    }

    /// <summary>
    /// Keys are taken as plain scalar text with no parsing. The remapped flag only selects the
    /// container type.
    /// </summary>
    private static IBymlNode ReadDictionary(IParser parser, bool remapped, Dictionary<string, IBymlNode> anchors,
        string path)
    {
        IDictionary<string, IBymlNode> dictionary =
            !remapped ? new BymlDictionary() : new BymlRemappedDictionary();
        MappingStart mappingStart = parser.Consume<MappingStart>();
        if (!mappingStart.Anchor.IsEmpty)
        {
            anchors.Add(mappingStart.Anchor.Value, (IBymlNode)dictionary);
        }

        while (!parser.TryConsume<MappingEnd>())
        {
            string key = parser.Consume<Scalar>().Value;
            IBymlNode value = ReadNode(parser, anchors, path + "." + key);
            dictionary.Add(key, value);
        }

        return (IBymlNode)dictionary;
    }

    /// <summary>
    /// Same flow as ReadDictionary, but producing a BymlHashDictionary.
    /// </summary>
    private static BymlHashDictionary ReadHashDictionary(IParser parser, Dictionary<string, IBymlNode> anchors,
        string path)
    {
        BymlHashDictionary dictionary = [];
        MappingStart mappingStart = parser.Consume<MappingStart>();
        if (!mappingStart.Anchor.IsEmpty)
        {
            anchors.Add(mappingStart.Anchor.Value, dictionary);
        }

        while (!parser.TryConsume<MappingEnd>())
        {
            string key = parser.Consume<Scalar>().Value;
            IBymlNode value = ReadNode(parser, anchors, path + "." + key);
            dictionary.Add(key, value);
        }

        return dictionary;
    }

    /// <summary>
    /// Matches keys case-insensitively, so "PositionX" and "positionx" both work. A key given twice
    /// keeps the last value. Any key outside the six known names throws.
    /// </summary>
    private static BymlPathData ReadPath(IParser parser, Dictionary<string, IBymlNode> anchors, string path)
    {
        BymlPathData pathData = new();
        MappingStart mappingStart = parser.Consume<MappingStart>();
        if (!mappingStart.Anchor.IsEmpty)
        {
            anchors.Add(mappingStart.Anchor.Value, pathData);
        }

        while (!parser.TryConsume<MappingEnd>())
        {
            string key = parser.Consume<Scalar>().Value;
            string keyPath = path + "." + key;
            switch (key.ToLower())
            {
                case "positionx":
                    pathData.PositionX = ParseNumber<float>(GetScalar(parser, keyPath), keyPath);
                    break;
                case "positiony":
                    pathData.PositionY = ParseNumber<float>(GetScalar(parser, keyPath), keyPath);
                    break;
                case "positionz":
                    pathData.PositionZ = ParseNumber<float>(GetScalar(parser, keyPath), keyPath);
                    break;
                case "normalx":
                    pathData.NormalX = ParseNumber<float>(GetScalar(parser, keyPath), keyPath);
                    break;
                case "normaly":
                    pathData.NormalY = ParseNumber<float>(GetScalar(parser, keyPath), keyPath);
                    break;
                case "normalz":
                    pathData.NormalZ = ParseNumber<float>(GetScalar(parser, keyPath), keyPath);
                    break;
                default:
                    throw new YamlException($"Unrecognized mapping key \"{key}\" for path node: {keyPath}.");
            }
        }

        return pathData;
    }

    /// <summary>
    /// The node type depends on whether "alignment" appears, so the node can only be created after
    /// the whole mapping is read. For that reason the anchor is registered at the end rather than
    /// before the entries, unlike the container readers.
    /// </summary>
    private static IBymlNode ReadBinary(IParser parser, Dictionary<string, IBymlNode> anchors, string path)
    {
        byte[]? data = null;
        int? alignment = null;

        MappingStart mappingStart = parser.Consume<MappingStart>();
        while (!parser.TryConsume<MappingEnd>())
        {
            string key = parser.Consume<Scalar>().Value;
            string keyPath = path + "." + key;

            switch (key.ToLower())
            {
                // "data" and "value" are interchangeable names for the base64 payload.
                case "data":
                case "value":
                    data = ParseBinary(GetScalar(parser, keyPath), keyPath);
                    break;

                case "alignment":
                    alignment = ParseNumber<int>(GetScalar(parser, keyPath), keyPath);
                    break;

                default:
                    throw new YamlException($"Unrecognized mapping key \"{key}\" for binary node: {keyPath}");
            }
        }

        // An alignment without a payload is rejected.
        if (data == null)
        {
            throw new YamlException($"Missing value for binary node: {path}");
        }

        IBymlNode node = alignment == null
            ? new BymlBinaryData { Value = data }
            : new BymlAlignedBinaryData { Value = data, Alignment = alignment.Value };

        if (!mappingStart.Anchor.IsEmpty)
        {
            anchors.Add(mappingStart.Anchor.Value, node);
        }

        return node;
    }

    /// <summary>
    /// Maps a tagged scalar to a value node. "!i32" and "!s32" are synonyms, as are "!i64" and
    /// "!s64", and "!str" and "!string". The anchor is registered only after a successful parse.
    /// </summary>
    private static IBymlNode ReadValue(IParser parser, Dictionary<string, IBymlNode> anchors, string path)
    {
        Scalar scalar = parser.Consume<Scalar>();
        IBymlNode node = scalar.Tag.Value.ToLower() switch
        {
            "!bin" or "!binary" => new BymlBinaryData { Value = ParseBinary(scalar, path) },
            "!bool" => new BymlBoolValue { Value = ParseNumber<bool>(scalar, path) },
            "!i32" or "!s32" => new BymlInt32Value { Value = ParseNumber<int>(scalar, path) },
            "!u32" => new BymlUInt32Value { Value = ParseNumber<uint>(scalar, path) },
            "!i64" or "!s64" => new BymlInt64Value { Value = ParseNumber<long>(scalar, path) },
            "!u64" => new BymlUInt64Value { Value = ParseNumber<ulong>(scalar, path) },
            "!f32" => new BymlSingleValue { Value = ParseNumber<float>(scalar, path) },
            "!f64" => new BymlDoubleValue { Value = ParseNumber<double>(scalar, path) },
            "!str" or "!string" => new BymlStringValue { Value = scalar.Value },
            "!null" => new BymlNullValue(),
            _ => throw new YamlException($"Unrecognized tag \"{scalar.Tag.Value}\" for value node: {path}"),
        };
        if (!scalar.Anchor.IsEmpty)
        {
            anchors.Add(scalar.Anchor.Value, node);
        }

        return node;
    }

    /// <summary>
    /// Checks the event type before consuming, so a mapping or sequence where a scalar belongs
    /// fails with this message, which includes the path.
    /// </summary>
    private static Scalar GetScalar(IParser parser, string path)
    {
        if (parser.Current is not Scalar)
        {
            throw new YamlException($"Failed to read node as scalar: {path}");
        }

        return parser.Consume<Scalar>();
    }

    /// <summary>
    /// Any failure from Convert.FromBase64String, such as invalid characters or bad padding, is
    /// rethrown as a YamlException carrying the path.
    /// </summary>
    private static byte[] ParseBinary(Scalar scalar, string path)
    {
        try
        {
            return Convert.FromBase64String(scalar.Value);
        }
        catch
        {
            throw new YamlException($"Failed to parse binary data. Data must be in base64: {path}");
        }
    }
}
