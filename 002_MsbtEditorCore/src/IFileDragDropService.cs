namespace MsbtEditor.Core;

/// <summary>
/// Tracks the file or tab being dragged.
/// </summary>
public interface IFileDragDropService
{
    /// <summary>
    /// The dragged file.
    /// </summary>
    FileData? File { get; }

    /// <summary>
    /// The dragged tab.
    /// </summary>
    IEditorData? EditorData { get; }

    /// <summary>
    /// The group the dragged tab comes from.
    /// </summary>
    IEditorTabGroup? TabGroup { get; }

    /// <summary>
    /// Whether a drag is running.
    /// </summary>
    bool IsDragging { get; }

    /// <summary>
    /// Raised when a drag starts.
    /// </summary>
    event EventHandler? DragStarted;

    /// <summary>
    /// Raised when a drag ends.
    /// </summary>
    event EventHandler? DragCompleted;

    /// <summary>
    /// Starts dragging a file.
    /// </summary>
    void Start(FileData file);

    /// <summary>
    /// Starts dragging a tab.
    /// </summary>
    void Start(IEditorData tab, IEditorTabGroup tabGroup);

    /// <summary>
    /// Ends the drag.
    /// </summary>
    void Clear();
}
