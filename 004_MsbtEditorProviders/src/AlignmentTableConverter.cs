/*
 * Reads and writes an AlignmentTable as a YAML mapping with a default alignment and optional
 * extensions and hashes sub-mappings, each of which pairs a key with an int alignment. ReadYaml
 * walks the parser events directly and fills the table through Add. WriteYaml emits the same three
 * keys, leaving out a sub-mapping that has no entries.
 */
using AeonSake.BinaryTools.Converters;
using AeonSake.NintendoTools.FileFormats;
using MsbtEditor.Core;
using System.Buffers.Binary;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace MsbtEditor.Providers
{
    internal sealed class AlignmentTableConverter : YamlTypeConverter<AlignmentTable>
    {
        /// <summary>
        /// Expects the current event to be a mapping start. Top-level keys are lowercased, so
        /// "Default" and "DEFAULT" both match the default case. Extension names inside the
        /// extensions mapping keep their case.
        /// </summary>
        public override object? ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
        {
            var table = new AlignmentTable();
            parser.Consume<MappingStart>();

            while (!parser.TryConsume<MappingEnd>(out _))
            {
                switch (parser.Consume<Scalar>().Value.ToLower())
                {
                    case "default":
                    {
                        table.Default = rootDeserializer.Deserialize<int>();
                        break;
                    }

                    case "extensions":
                    {
                        parser.Consume<MappingStart>();

                        while (!parser.TryConsume<MappingEnd>(out _))
                        {
                            var extension = parser.Consume<Scalar>().Value;
                            var value = rootDeserializer.Deserialize<int>();
                            table.Add(extension, value);
                        }

                        break;
                    }

                    case "hashes":
                    {
                        parser.Consume<MappingStart>();

                        while (!parser.TryConsume<MappingEnd>(out _))
                        {
                            // Each hash key is deserialized as a uint through the root
                            // deserializer, and then its value is deserialized as an int.
                            var hash = rootDeserializer.Deserialize<uint>();
                            var value = rootDeserializer.Deserialize<int>();
                            table.Add(hash, value);
                        }

                        break;
                    }
                    
                    // Unknown keys are skipped together with all their nested events, so the loop
                    // stays aligned on the next key.
                    default:
                    {
                        parser.SkipThisAndNestedEvents();
                        break;
                    }
                }
            }

            return table;
        }

        public override void WriteYaml(IEmitter emitter, AlignmentTable value, Type type, ObjectSerializer serializer)
        {
            // The default alignment is always emitted. The two sub-mappings are emitted only when
            // they have entries.
            emitter.EmitMappingStart(MappingStyle.Any);

            emitter.EmitMappingKey("default");
            emitter.EmitScalar(value.Default);

            if (value.Extensions.Count > 0)
            {
                emitter.EmitMappingKey("extensions");
                emitter.EmitMappingStart(MappingStyle.Any);

                foreach (var (extension, align) in value.Extensions)
                {
                    // Extension keys are double-quoted so that they are emitted as strings.
                    emitter.EmitScalar(extension, ScalarStyle.DoubleQuoted);
                    emitter.EmitScalar(align);
                }

                emitter.EmitMappingEnd();
            }

            if (value.Hashes.Count > 0)
            {
                emitter.EmitMappingKey("hashes");
                emitter.EmitMappingStart(MappingStyle.Any);
                // One four-byte buffer on the stack is reused for every hash.
                Span<byte> hashBuffer = stackalloc byte[sizeof(uint)];

                foreach (var (hash, align) in value.Hashes)
                {
                    // The hash is written most significant byte first, so 0x12AB34CD becomes the
                    // bytes 12 AB 34 CD before they are turned into the hex text of the key.
                    BinaryPrimitives.WriteUInt32BigEndian(hashBuffer, hash);
                    emitter.EmitScalar(HexConverter.ToString(hashBuffer, true), ScalarStyle.DoubleQuoted);
                    emitter.EmitScalar(align);
                }

                emitter.EmitMappingEnd();
            }

            emitter.EmitMappingEnd();
        }
    }
}
