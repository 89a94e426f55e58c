namespace MsbtEditor.Core;

/// <summary>
/// Holds the game config in use.
/// </summary>
public interface IGameConfigService
{
    /// <summary>
    /// The merged config in use.
    /// </summary>
    GameConfig CurrentConfig { get; }

    /// <summary>
    /// The entry the current config was loaded from.
    /// </summary>
    IGameConfigEntry CurrentEntry { get; }

    /// <summary>
    /// Raised after another config was loaded.
    /// </summary>
    event EventHandler? CurrentConfigChanged;

    /// <summary>
    /// Raised when open files must be reloaded for the current config.
    /// </summary>
    event EventHandler? ReloadRequired;

    /// <summary>
    /// Loads the entry's config and makes it current.
    /// </summary>
    Task Load(IGameConfigEntry entry);
}
