namespace MsbtEditor.Core;

/// <summary>
/// Folders and files the application keeps its data in.
/// </summary>
public interface IFilePathProvider : IDisposable
{
    /// <summary>
    /// Folder the application runs from.
    /// </summary>
    string AppRoot { get; }

    /// <summary>
    /// Path of the settings file.
    /// </summary>
    string SettingsFile { get; }

    /// <summary>
    /// Folder the log files are written to.
    /// </summary>
    string LogsFolder { get; }

    /// <summary>
    /// Creates a new, empty temporary folder.
    /// </summary>
    DirectoryInfo CreateTempDir();
}
