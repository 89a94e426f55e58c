using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// An installed game config: the built-in default or a downloaded YAML file.
/// </summary>
internal sealed class InstalledGameConfigEntry : IGameConfigEntry
{
    public InstalledGameConfigEntry(RemoteGameConfigEntry record, string? filePath)
    {
        Record = record;
        FilePath = filePath;
    }

    /// <summary>
    /// The index row the config was installed from.
    /// </summary>
    public RemoteGameConfigEntry Record { get; set; }

    /// <summary>
    /// The YAML file; null for the built-in default.
    /// </summary>
    public string? FilePath { get; }

    /// <inheritdoc />
    public string Id => Record.Id;

    /// <inheritdoc />
    public string DisplayName => Record.DisplayName;

    /// <inheritdoc />
    public string Game { get; set; } = string.Empty;

    /// <inheritdoc />
    public Version MinVersion { get; set; } = VersionExtensions.Min;

    /// <inheritdoc />
    public bool ReadOnly => FilePath is null;

    /// <inheritdoc />
    public bool UpdateAvailable { get; set; }

    /// <inheritdoc />
    public event EventHandler? MetadataChanged;

    /// <summary>
    /// Raises MetadataChanged.
    /// </summary>
    public void OnMetadataChanged() => MetadataChanged?.Invoke(this, EventArgs.Empty);
}
