using System.Collections.Concurrent;
using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// Base of the platform file path providers: the settings file, logs and temporary folders sit in
/// the platform's data and cache folders.
/// </summary>
internal abstract class FilePathProvider : IFilePathProvider
{
    private readonly ConcurrentBag<DirectoryInfo> _tempDirs = [];

    /// <inheritdoc />
    public string AppRoot { get; } = AppContext.BaseDirectory;

    /// <summary>
    /// Folder the settings and logs are kept in.
    /// </summary>
    public abstract string DataFolder { get; }

    /// <summary>
    /// Folder the temporary folders are made in.
    /// </summary>
    public virtual string CacheFolder => Path.Combine(DataFolder, "cache");

    /// <inheritdoc />
    public string SettingsFile => Path.Combine(DataFolder, "settings.json");

    /// <inheritdoc />
    public string LogsFolder => Path.Combine(DataFolder, "logs");

    /// <summary>
    /// Creates the provider of the current platform.
    /// </summary>
    public static FilePathProvider CreateDefault()
    {
        if (OperatingSystem.IsWindows())
            return new WindowsFilePathProvider();
        if (OperatingSystem.IsMacOS())
            return new MacOSFilePathProvider();
        if (OperatingSystem.IsLinux())
            return new LinuxFilePathProvider();
        return new DefaultFilePathProvider();
    }

    /// <inheritdoc />
    public DirectoryInfo CreateTempDir()
    {
        var dir = Directory.CreateDirectory(Path.Combine(CacheFolder, "temp", Path.GetRandomFileName()));
        _tempDirs.Add(dir);
        return dir;
    }

    /// <summary>
    /// Deletes the temporary folders made by this provider.
    /// </summary>
    public void Dispose()
    {
        foreach (var dir in _tempDirs)
        {
            dir.Refresh();
            if (dir.Exists)
                dir.Delete(true);
        }
    }
}
