/*
 * Converts a FilePathFilter to and from a single YAML scalar. Reading builds the filter from the
 * scalar's text, and writing emits the filter's text double-quoted, so it reads back as a string.
 */
using System;
using System.Buffers;
using System.Numerics;
using MsbtEditor.Core;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace MsbtEditor.App;

internal sealed class FilePathFilterYamlConverter : YamlTypeConverter<FilePathFilter>
{
    public override object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
    {
        var scalar = parser.Consume<Scalar>();
        
        return new FilePathFilter(scalar.Value);
    }

    public override void WriteYaml(IEmitter emitter, FilePathFilter value, Type type, ObjectSerializer serializer)
    {
        emitter.EmitScalar(value.ToString(), ScalarStyle.DoubleQuoted);
    }
}
