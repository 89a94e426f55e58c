/*
 * Keeps the open files in a dictionary keyed by each file's InternalFilePath and tracks one
 * selected file, telling listeners about changes through two events. FilesChanged is raised only
 * when the list's contents actually change, or when Refresh or Clear is called. SelectionChanged
 * is raised on Select, on Clear, and when Remove drops the current selection. Removing a container
 * also drops a selection that the container holds.
 */
using System.Collections;
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class FileListService : IFileListService
{
    #region Fields

    private readonly Dictionary<string, FileData> _files = [];

    #endregion Fields

    #region Properties

    public int Count => _files.Count;

    public IEnumerable<FileData> Files => _files.Values;

    public FileData? SelectedFile { get; private set; }

    public event EventHandler? FilesChanged;

    public event EventHandler? SelectionChanged;

    #endregion Properties

    #region Methods

    public bool Add(FileData file)
    {
        // TryAdd refuses a second file with an already listed InternalFilePath, so the earlier
        // entry stays and no event is raised.
        if (!_files.TryAdd(file.InternalFilePath, file))
        {
            return false;
        }

        FilesChanged?.Invoke(this, EventArgs.Empty);
        return true;
    }

    /// <summary>
    /// Duplicates are skipped, including repeats within the batch, and at most one FilesChanged is
    /// raised for the whole batch; for example, three files of which one path is already listed
    /// returns 2 and raises the event once.
    /// </summary>
    public int AddRange(IEnumerable<FileData> files)
    {
        var addedCount = 0;

        foreach (var file in files)
        {
            if (_files.TryAdd(file.InternalFilePath, file))
            {
                addedCount++;
            }
        }

        if (addedCount == 0)
        {
            return 0;
        }

        FilesChanged?.Invoke(this, EventArgs.Empty);
        return addedCount;
    }

    public bool Remove(FileData file)
    {
        var wasRemoved = _files.Remove(file.InternalFilePath);

        var selectionCleared = false;

        // The selection check does not depend on wasRemoved, so a selected file, or a container
        // holding it, is deselected even if it was not in the list.
        if (SelectedFile is not null && (file == SelectedFile || ((file as ContainerFileData)?.Contains(SelectedFile) ?? false)))
        {
            SelectedFile = null;
            selectionCleared = true;
        }

        // FilesChanged is always raised before SelectionChanged, so selection listeners see the
        // updated list.
        if (wasRemoved)
        {
            FilesChanged?.Invoke(this, EventArgs.Empty);
        }

        if (selectionCleared)
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        return wasRemoved;
    }

    /// <summary>
    /// Both events fire even when the list was already empty.
    /// </summary>
    public void Clear()
    {
        _files.Clear();
        SelectedFile = null;

        FilesChanged?.Invoke(this, EventArgs.Empty);
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A path match alone is not enough; the stored entry must also compare equal to file with ==.
    /// </summary>
    public bool Contains(FileData file) => _files.TryGetValue(file.InternalFilePath, out var listed) && listed == file;

    /// <summary>
    /// The file is not checked against the list, and the event fires even if it was already
    /// selected.
    /// </summary>
    public void Select(FileData file)
    {
        SelectedFile = file;
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Refresh()
    {
        FilesChanged?.Invoke(this, EventArgs.Empty);
    }

    #endregion Methods

    #region Enumeration

    public IEnumerator<FileData> GetEnumerator() => _files.Values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    #endregion Enumeration
}
