/*
 * Derives the Windows data folder from AppRoot and puts the cache under the local application data
 * folder, refusing to construct off Windows.
 */
using System.Runtime.Versioning;

namespace MsbtEditor.App;

[SupportedOSPlatform("windows")]
internal sealed class WindowsFilePathProvider : FilePathProvider
{
    #region Properties

    public override string DataFolder { get; }

    public override string CacheFolder { get; }

    #endregion Properties

    #region Constructors

    public WindowsFilePathProvider()
    {
        if (!OperatingSystem.IsWindows())
        {
            throw new PlatformNotSupportedException($"Cannot instantiate {nameof(WindowsFilePathProvider)} on a non-Windows system.");
        }

        const string UPDATER_SUBPATH = @"\current\resources\bin\";
        // The search ignores case and takes the last occurrence of the subpath.
        var index = AppRoot.LastIndexOf(UPDATER_SUBPATH, StringComparison.InvariantCultureIgnoreCase);

        // For AppRoot C:\Apps\X\current\resources\bin\, the data folder becomes C:\Apps\X. A match
        // at position 0 or no match at all keeps AppRoot unchanged.
        DataFolder = index > 0 ? AppRoot[..index] : AppRoot;
        CacheFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MsbtEditor", "cache");
    }

    #endregion Constructors
}
