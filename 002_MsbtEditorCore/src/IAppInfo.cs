namespace MsbtEditor.Core;

/// <summary>
/// Facts about the application build.
/// </summary>
public interface IAppInfo
{
    /// <summary>
    /// Product title.
    /// </summary>
    string Title { get; }

    /// <summary>
    /// Application version.
    /// </summary>
    VersionInfo Version { get; }

    /// <summary>
    /// When the build was made.
    /// </summary>
    DateTime BuildTime { get; }

    /// <summary>
    /// Authors' names.
    /// </summary>
    string Authors { get; }

    /// <summary>
    /// Short description.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Copyright line.
    /// </summary>
    string Copyright { get; }

    /// <summary>
    /// Project home page.
    /// </summary>
    string ProjectUrl { get; }
}
