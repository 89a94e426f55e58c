namespace MsbtEditor.Core;

/// <summary>
/// The content of one editor tab, bound to a file.
/// </summary>
public interface IEditorData : IAsyncDisposable
{
    /// <summary>
    /// Unique id of the tab.
    /// </summary>
    string Id { get; }

    /// <summary>
    /// Component type that shows the data.
    /// </summary>
    TypeWrapper<IEditorComponent> Editor { get; }

    /// <summary>
    /// Factory that created the data.
    /// </summary>
    IEditorFactory EditorFactory { get; }

    /// <summary>
    /// The edited file.
    /// </summary>
    FileData File { get; }

    /// <summary>
    /// Whether the data has unsaved changes.
    /// </summary>
    bool IsModified { get; }

    /// <summary>
    /// Whether the data may not be edited.
    /// </summary>
    bool IsReadOnly { get; }

    /// <summary>
    /// Raised when IsModified changes.
    /// </summary>
    event EventHandler? Modified;

    /// <summary>
    /// Reads the data again from the file, dropping changes.
    /// </summary>
    Task Reload();

    /// <summary>
    /// Writes the data back to the file.
    /// </summary>
    Task Save();

    /// <summary>
    /// Creates a new tab on the same file.
    /// </summary>
    IEditorData Clone();
}
