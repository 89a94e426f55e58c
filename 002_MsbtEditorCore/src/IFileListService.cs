namespace MsbtEditor.Core;

/// <summary>
/// The top-level files shown in the file browser.
/// </summary>
public interface IFileListService : IEnumerable<FileData>
{
    /// <summary>
    /// Number of files.
    /// </summary>
    int Count { get; }

    /// <summary>
    /// The loaded files.
    /// </summary>
    IEnumerable<FileData> Files { get; }

    /// <summary>
    /// The selected file, if any.
    /// </summary>
    FileData? SelectedFile { get; }

    /// <summary>
    /// Raised when files are added or removed.
    /// </summary>
    event EventHandler? FilesChanged;

    /// <summary>
    /// Raised when the selection changes.
    /// </summary>
    event EventHandler? SelectionChanged;

    /// <summary>
    /// Adds a file; false when it is already listed.
    /// </summary>
    bool Add(FileData file);

    /// <summary>
    /// Adds files and returns how many were new.
    /// </summary>
    int AddRange(IEnumerable<FileData> files);

    /// <summary>
    /// Removes a file.
    /// </summary>
    bool Remove(FileData file);

    /// <summary>
    /// Removes all files.
    /// </summary>
    void Clear();

    /// <summary>
    /// Whether the file is listed.
    /// </summary>
    bool Contains(FileData file);

    /// <summary>
    /// Selects a file, or clears the selection with null.
    /// </summary>
    void Select(FileData? file);

    /// <summary>
    /// Raises FilesChanged so the views redraw.
    /// </summary>
    void Refresh();
}
