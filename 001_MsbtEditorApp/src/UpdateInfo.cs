using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// The newest release found by the update check.
/// </summary>
internal sealed class UpdateInfo
{
    /// <summary>
    /// The release's version.
    /// </summary>
    public required VersionInfo Version { get; init; }

    /// <summary>
    /// The release's name.
    /// </summary>
    public required string Title { get; init; }

    /// <summary>
    /// The release notes.
    /// </summary>
    public required string Description { get; init; }

    /// <summary>
    /// When the release was published.
    /// </summary>
    public required DateTime ReleasedTime { get; init; }

    /// <summary>
    /// The release's web page.
    /// </summary>
    public required string ReleaseLink { get; init; }

    /// <summary>
    /// Whether the release can only be downloaded by hand from its page.
    /// </summary>
    public required bool ManualDownloadOnly { get; init; }
}
