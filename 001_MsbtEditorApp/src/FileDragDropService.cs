/*
 * Tracks one drag at a time, whose payload is either a file or an editor tab with its group. Start
 * records the payload and raises DragStarted only when no drag is active. A second Start during a
 * drag is ignored. Clear nulls all three payload properties and raises DragCompleted only if a
 * drag was active.
 */
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class FileDragDropService : IFileDragDropService
{
    public FileData? File { get; private set; }
    public IEditorData? EditorData { get; private set; }
    public IEditorTabGroup? TabGroup { get; private set; }

    public event EventHandler? DragStarted;
    public event EventHandler? DragCompleted;

    public bool IsDragging { get; private set; }

    public void Start(FileData file)
    {
        if (IsDragging) {
            return;
        }

        // The tab fields stay null here, because they start null and Clear resets them, so only
        // one payload kind is set.
        File = file;

        IsDragging = true;
        DragStarted?.Invoke(this, EventArgs.Empty);
    }

    public void Start(IEditorData tab, IEditorTabGroup tabGroup)
    {
        if (IsDragging) {
            return;
        }

        EditorData = tab;
        TabGroup = tabGroup;

        IsDragging = true;
        DragStarted?.Invoke(this, EventArgs.Empty);
    }

    public void Clear()
    {
        if (!IsDragging) {
            return;
        }

        IsDragging = false;

        File = null;
        EditorData = null;
        TabGroup = null;

        // The payload is already null when handlers run, so anyone needing it must read it before
        // calling Clear.
        DragCompleted?.Invoke(this, EventArgs.Empty);
    }
}
