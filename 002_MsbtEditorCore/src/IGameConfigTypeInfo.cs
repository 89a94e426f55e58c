namespace MsbtEditor.Core;

/// <summary>
/// Maps a game-config key to its config type.
/// </summary>
public interface IGameConfigTypeInfo
{
    /// <summary>
    /// The key in the game config.
    /// </summary>
    string Key { get; }

    /// <summary>
    /// The config type.
    /// </summary>
    Type Type { get; }
}
