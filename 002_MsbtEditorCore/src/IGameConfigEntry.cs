namespace MsbtEditor.Core;

/// <summary>
/// An installed game config.
/// </summary>
public interface IGameConfigEntry
{
    /// <summary>
    /// Unique id; may be empty.
    /// </summary>
    string Id { get; }

    /// <summary>
    /// Name shown in lists.
    /// </summary>
    string DisplayName { get; }

    /// <summary>
    /// The game it is for.
    /// </summary>
    string Game { get; }

    /// <summary>
    /// Lowest editor version the config works with.
    /// </summary>
    Version MinVersion { get; }

    /// <summary>
    /// Whether the config may not be edited.
    /// </summary>
    bool ReadOnly { get; }

    /// <summary>
    /// Whether the remote index has a newer version.
    /// </summary>
    bool UpdateAvailable { get; }

    /// <summary>
    /// Raised when the entry's metadata changes.
    /// </summary>
    event EventHandler? MetadataChanged;
}
