namespace MsbtEditor.Core;

/// <summary>
/// The installed game configs and the remote ones that can be downloaded.
/// </summary>
public interface IGameConfigStore
{
    /// <summary>
    /// The built-in read-only config; its id is empty.
    /// </summary>
    IGameConfigEntry Default { get; }

    /// <summary>
    /// The default followed by the downloaded configs.
    /// </summary>
    IReadOnlyList<IGameConfigEntry> Entries { get; }

    /// <summary>
    /// Raised when a config was downloaded or deleted.
    /// </summary>
    event EventHandler? EntriesChanged;

    /// <summary>
    /// Raised when a config's file was saved from the editor or updated.
    /// </summary>
    event EventHandler<IGameConfigEntry>? EntryWritten;

    /// <summary>
    /// Reads the entry's config and those it inherits from, merged parent first and validated.
    /// </summary>
    GameConfig Build(IGameConfigEntry entry, string? content = null);

    /// <summary>
    /// Lists the remote configs.
    /// </summary>
    Task<IEnumerable<IRemoteGameConfigEntry>> FetchRemote();

    /// <summary>
    /// Installs a remote config.
    /// </summary>
    Task Download(IRemoteGameConfigEntry entry);

    /// <summary>
    /// Replaces an installed config with its newer remote version.
    /// </summary>
    Task Update(IGameConfigEntry entry);

    /// <summary>
    /// Removes an installed config.
    /// </summary>
    Task Delete(IGameConfigEntry entry);

    /// <summary>
    /// The file that holds the config's YAML, for editing.
    /// </summary>
    FileData GetEditFile(IGameConfigEntry entry);
}
