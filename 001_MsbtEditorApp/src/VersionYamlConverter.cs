using System;
using MsbtEditor.Core;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;
using Version = System.Version;

namespace MsbtEditor.App;

internal sealed class VersionYamlConverter : YamlTypeConverter<Version>
{
    public override object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
    {
        var scalar = parser.Consume<Scalar>();
        // Throws on text that is not a valid version.
        return Version.Parse(scalar.Value);
    }

    public override void WriteYaml(IEmitter emitter, Version value, Type type, ObjectSerializer serializer)
    {
        emitter.EmitScalar(value.ToString(value.Build < 0 ? 2 : 3), ScalarStyle.Any);
    }
}
