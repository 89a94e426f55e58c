using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// One row of a game-config index, as served remotely and as kept for the installed configs.
/// </summary>
internal sealed class RemoteGameConfigEntry : IRemoteGameConfigEntry
{
    /// <inheritdoc />
    public string Id { get; set; } = string.Empty;

    /// <inheritdoc />
    public string DisplayName { get; set; } = string.Empty;

    /// <inheritdoc />
    public string Game { get; set; } = string.Empty;

    /// <summary>
    /// Change marker; an installed copy with another value has an update.
    /// </summary>
    public string Version { get; set; } = string.Empty;

    /// <summary>
    /// Address of the config's YAML file, absolute or relative to the index.
    /// </summary>
    public string Url { get; set; } = string.Empty;
}
