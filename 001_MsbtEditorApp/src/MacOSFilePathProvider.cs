/*
 * Places the data folder under the ApplicationData special folder and the cache under
 * Library/Caches in the user's home, refusing to construct off macOS.
 */
using System.Runtime.Versioning;

namespace MsbtEditor.App;

[SupportedOSPlatform("macos")]
internal sealed class MacOSFilePathProvider : FilePathProvider
{
    #region Properties

    public override string DataFolder { get; }

    public override string CacheFolder { get; }

    #endregion Properties

    #region Constructors

    public MacOSFilePathProvider()
    {
        if (!OperatingSystem.IsMacOS())
        {
            throw new PlatformNotSupportedException($"Cannot instantiate {nameof(MacOSFilePathProvider)} on a non-macOS system.");
        }

        DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MsbtEditor");
        // With home /Users/u this gives /Users/u/Library/Caches/MsbtEditor.
        CacheFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Caches", "MsbtEditor");
    }

    #endregion Constructors
}
