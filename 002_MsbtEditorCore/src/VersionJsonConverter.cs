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
        // Writes every part the version has, so it reads back the same.
        writer.WriteStringValue(value.ToString());
    }
}
