using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// Checks for, downloads and installs application updates.
/// </summary>
internal interface IUpdateService
{
    /// <summary>
    /// The updater's state.
    /// </summary>
    UpdateState State { get; }

    /// <summary>
    /// Download progress in percent.
    /// </summary>
    int Progress { get; }

    /// <summary>
    /// The release found by the last check; null before a check or after a failed one.
    /// </summary>
    UpdateInfo? UpdateInfo { get; }

    /// <summary>
    /// Raised when State changes.
    /// </summary>
    event EventHandler? StateChanged;

    /// <summary>
    /// Raised when Progress changes.
    /// </summary>
    event EventHandler? ProgressChanged;

    /// <summary>
    /// Looks for a new version.
    /// </summary>
    Task Check();

    /// <summary>
    /// Downloads and unpacks the new version.
    /// </summary>
    Task Install();

    /// <summary>
    /// Restarts into the installed version.
    /// </summary>
    Task Restart();
}
