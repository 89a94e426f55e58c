using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace MsbtEditor.Core;

/// <summary>
/// Short forms of YamlDotNet calls used by the converters.
/// </summary>
public static class YamlExtensions
{
    /// <summary>
    /// Deserializes the next node as T.
    /// </summary>
    public static T Deserialize<T>(this ObjectDeserializer deserializer) => (T)deserializer(typeof(T))!;

    /// <summary>
    /// Consumes the next event when it is a T.
    /// </summary>
    public static bool TryConsume<T>(this IParser parser) where T : ParsingEvent => parser.TryConsume<T>(out _);
}
