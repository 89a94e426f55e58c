namespace MsbtEditor.App;

/// <summary>
/// A place game configs can be downloaded from.
/// </summary>
internal interface IRemoteGameConfigSource
{
    /// <summary>
    /// Name of the source; installed configs from it are kept in a folder of this name.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Reads the list of configs the source offers.
    /// </summary>
    Task<RemoteGameConfigEntry[]> Fetch();

    /// <summary>
    /// Reads the YAML text of one config.
    /// </summary>
    Task<string> Download(RemoteGameConfigEntry entry);
}
