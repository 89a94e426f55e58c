/*
 * Resolves Linux data and cache folders from the XDG base directory variables, falling back to
 * paths under the user's home folder. It refuses to construct on any other operating system.
 */
using System.Runtime.Versioning;

namespace MsbtEditor.App;

[SupportedOSPlatform("linux")]
internal sealed class LinuxFilePathProvider : FilePathProvider
{
    #region Properties

    public override string DataFolder { get; }

    public override string CacheFolder { get; }

    #endregion Properties

    #region Constructors

    public LinuxFilePathProvider()
    {
        if (!OperatingSystem.IsLinux())
        {
            throw new PlatformNotSupportedException($"Cannot instantiate {nameof(LinuxFilePathProvider)} on a non-Linux system.");
        }

        var xdgDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        var xdgCacheHome = Environment.GetEnvironmentVariable("XDG_CACHE_HOME");
        var homeFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        // Unset, empty or whitespace-only XDG_DATA_HOME falls back; with home /home/u this gives
        // /home/u/.local/share/MsbtEditor.
        DataFolder = string.IsNullOrWhiteSpace(xdgDataHome) ? Path.Combine(homeFolder, ".local", "share", "MsbtEditor") : Path.Combine(xdgDataHome, "MsbtEditor");
        // This check uses IsNullOrEmpty, so a whitespace-only XDG_CACHE_HOME is still combined
        // rather than falling back.
        CacheFolder = string.IsNullOrEmpty(xdgCacheHome) ? Path.Combine(homeFolder, ".cache", "MsbtEditor") : Path.Combine(xdgCacheHome, "MsbtEditor");
    }

    #endregion Constructors
}
