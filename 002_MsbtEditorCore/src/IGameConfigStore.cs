namespace MsbtEditor.Core;

/// <summary>
/// The installed game configs and the remote ones that can be downloaded.
/// </summary>
public interface IGameConfigStore
{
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
