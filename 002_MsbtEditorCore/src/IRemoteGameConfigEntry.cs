namespace MsbtEditor.Core;

/// <summary>
/// A game config offered by the remote index.
/// </summary>
public interface IRemoteGameConfigEntry
{
    /// <summary>
    /// Unique id.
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
}
