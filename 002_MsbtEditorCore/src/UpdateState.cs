namespace MsbtEditor.Core;

/// <summary>
/// Progress of the updater. The order matters: busy and failed states come after NewVersionFound.
/// </summary>
public enum UpdateState
{
    Idle,
    Checking,
    NewVersionFound,
    Downloading,
    Unpacking,
    UpdateDone,
    Restarting,
    CheckFailed,
    DownloadFailed,
    UnpackFailed
}
