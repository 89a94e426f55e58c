namespace MsbtEditor.Core;

/// <summary>
/// Progress of the updater. The order matters: busy and failed states come after NewVersionFound.
/// </summary>
public enum UpdateState
{
    /// <summary>
    /// No check has run, or the last found no newer version.
    /// </summary>
    Idle,
    /// <summary>
    /// Looking for a new version.
    /// </summary>
    Checking,
    /// <summary>
    /// A newer version is available.
    /// </summary>
    NewVersionFound,
    /// <summary>
    /// Downloading the new version.
    /// </summary>
    Downloading,
    /// <summary>
    /// Unpacking the downloaded version.
    /// </summary>
    Unpacking,
    /// <summary>
    /// The new version is installed and waits for a restart.
    /// </summary>
    UpdateDone,
    /// <summary>
    /// Restarting into the new version.
    /// </summary>
    Restarting,
    /// <summary>
    /// The check failed.
    /// </summary>
    CheckFailed,
    /// <summary>
    /// The download failed.
    /// </summary>
    DownloadFailed,
    /// <summary>
    /// Unpacking failed.
    /// </summary>
    UnpackFailed
}
