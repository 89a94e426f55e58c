/*
 * Converts the YAML mapping of a ConfigCollection: each key selects, without regard to case, the
 * config type registered for it, and the root deserializer reads the value as a SingleOrArray of
 * that type. Writing emits each key followed by its configs as they stand.
 */
using System.Collections;
using MsbtEditor.Core;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace MsbtEditor.App;

/// <summary>
/// Reads a ConfigCollection: each key holds one config or a list of configs of the type registered
/// for that key through AddGameConfig.
/// </summary>
internal sealed class GameConfigYamlConverter : YamlTypeConverter<ConfigCollection>
{
    private readonly CaseInsensitiveDictionary<Type> _types;

    public GameConfigYamlConverter(IEnumerable<IGameConfigTypeInfo> typeInfos)
    {
        // ToDictionary throws when two registrations share a key before the case-insensitive copy
        // is made.
        _types = new CaseInsensitiveDictionary<Type>(typeInfos.ToDictionary(info => info.Key, info => info.Type));
    }

    /// <inheritdoc />
    public override object ReadYaml(IParser parser, Type type, ObjectDeserializer rootDeserializer)
    {
        var collection = new ConfigCollection();
        parser.Consume<MappingStart>();
        while (!parser.TryConsume<MappingEnd>())
        {
            var key = parser.Consume<Scalar>();
            // An unknown key fails with its position in the text.
            if (!_types.TryGetValue(key.Value, out var configType))
                throw new YamlException(key.Start, key.End, $"Unknown config key \"{key.Value}\".");

            // The generic type is built at run time because the element type is known only from
            // the key.
            var configs = (IEnumerable)rootDeserializer(typeof(SingleOrArray<>).MakeGenericType(configType))!;
            collection[key.Value] = new SingleOrArray<ConfigBase>(configs.Cast<ConfigBase>());
        }

        return collection;
    }

    /// <inheritdoc />
    public override void WriteYaml(IEmitter emitter, ConfigCollection value, Type type, ObjectSerializer serializer)
    {
        emitter.EmitMappingStart();
        foreach (var (key, configs) in value)
        {
            emitter.EmitMappingKey(key);
            serializer(configs);
        }
        emitter.EmitMappingEnd();
    }
}
