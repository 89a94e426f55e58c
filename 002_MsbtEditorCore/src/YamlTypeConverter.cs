using System.Globalization;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace MsbtEditor.Core;

/// <summary>
/// Typed base of a YAML converter for T and the types derived from it.
/// </summary>
public abstract class YamlTypeConverter<T> : IYamlTypeConverter
{
    /// <inheritdoc />
    public virtual bool Accepts(Type type) => typeof(T).IsAssignableFrom(type);

    /// <summary>
    /// Reads one scalar and converts it to T; "0x" marks a hexadecimal number.
    /// </summary>
    public virtual object? ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
    {
        var value = parser.Consume<Scalar>().Value;
        return value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
            ? Convert.ChangeType(Convert.ToUInt64(value[2..], 16), typeof(T), CultureInfo.InvariantCulture)
            : Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Writes the value.
    /// </summary>
    public abstract void WriteYaml(IEmitter emitter, T value, Type type, ObjectSerializer serializer);

    /// <inheritdoc />
    void IYamlTypeConverter.WriteYaml(IEmitter emitter, object? value, Type type, ObjectSerializer serializer)
        => WriteYaml(emitter, (T)value!, type, serializer);
}
