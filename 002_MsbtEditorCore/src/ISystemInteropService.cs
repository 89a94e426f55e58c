namespace MsbtEditor.Core;

/// <summary>
/// Native dialogs and the system's file explorer and browser.
/// </summary>
public interface ISystemInteropService
{
    /// <summary>
    /// Asks for files to open; null when cancelled.
    /// </summary>
    Task<string[]?> ShowOpenFileDialog(bool multiSelect = true, params FileFilter[] filters);

    /// <summary>
    /// Asks where to save a file; null when cancelled.
    /// </summary>
    Task<string?> ShowSaveFileDialog(string fileName);

    /// <summary>
    /// Asks for a folder; null when cancelled.
    /// </summary>
    Task<string?> ShowOpenFolderDialog();

    /// <summary>
    /// Shows the file selected in the file explorer.
    /// </summary>
    Task ShowInFileExplorer(string file);

    /// <summary>
    /// Opens the folder in the file explorer.
    /// </summary>
    Task OpenFileExplorerPath(string path);

    /// <summary>
    /// Opens the URL in the system browser.
    /// </summary>
    Task OpenExternalUrl(string url);
}
