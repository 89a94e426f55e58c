using MsbtEditor.Core;
using YamlDotNet.Serialization;

namespace MsbtEditor.App;

/// <summary>
/// Reads game configs from YAML with every converter registered through AddConfigConverter.
/// </summary>
internal sealed class GameConfigSerializer : IGameConfigSerializer
{
    private readonly IDeserializer _deserializer;
    private readonly IDeserializer _infoDeserializer;

    public GameConfigSerializer(IEnumerable<IYamlTypeConverter> converters)
    {
        var builder = new DeserializerBuilder();
        // The header reader skips Configs and any other key GameConfigInfo lacks.
        var infoBuilder = new DeserializerBuilder().IgnoreUnmatchedProperties();
        foreach (var converter in converters)
        {
            builder.WithTypeConverter(converter);
            infoBuilder.WithTypeConverter(converter);
        }

        _deserializer = builder.Build();
        _infoDeserializer = infoBuilder.Build();
    }

    /// <inheritdoc />
    public GameConfig Deserialize(string yaml) => _deserializer.Deserialize<GameConfig?>(yaml) ?? new GameConfig();

    /// <inheritdoc />
    public GameConfigInfo DeserializeInfo(string yaml) => _infoDeserializer.Deserialize<GameConfigInfo?>(yaml) ?? new GameConfigInfo();
}
