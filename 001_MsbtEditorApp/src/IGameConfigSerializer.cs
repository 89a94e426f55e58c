using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// Reads game configs from YAML.
/// </summary>
internal interface IGameConfigSerializer
{
    /// <summary>
    /// Reads a whole game config; unknown keys are errors.
    /// </summary>
    GameConfig Deserialize(string yaml);

    /// <summary>
    /// Reads only the header of a game config.
    /// </summary>
    GameConfigInfo DeserializeInfo(string yaml);
}
