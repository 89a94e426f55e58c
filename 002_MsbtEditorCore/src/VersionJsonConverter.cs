using System.Text.Json;
using System.Text.Json.Serialization;

namespace MsbtEditor.Core;

public sealed class VersionJsonConverter : JsonConverter<Version>
{
    public override Version Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Parses the raw UTF-8 bytes of the token, so escaped characters in the JSON string are
        // not unescaped first.
        return Version.Parse(reader.ValueSpan);
    }

    public override void Write(Utf8JsonWriter writer, Version value, JsonSerializerOptions options)
    {
        // Writes only major.minor.build and drops the revision. ToString(3) throws when no build
        // number is set.
        writer.WriteStringValue(value.ToString(3));
    }
}
