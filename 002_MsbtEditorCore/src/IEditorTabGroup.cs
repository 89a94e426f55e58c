namespace MsbtEditor.Core;

/// <summary>
/// A group of editor tabs shown in one pane.
/// </summary>
public interface IEditorTabGroup
{
    /// <summary>
    /// The tabs in display order.
    /// </summary>
    IReadOnlyList<IEditorData> Tabs { get; }

    /// <summary>
    /// The shown tab.
    /// </summary>
    IEditorData? SelectedTab { get; }

    /// <summary>
    /// The tab opened as preview, replaced by the next preview.
    /// </summary>
    IEditorData? PreviewTab { get; }

    /// <summary>
    /// Raised when tabs are added, moved or removed.
    /// </summary>
    event EventHandler? TabsChanged;

    /// <summary>
    /// Raised when another tab is selected.
    /// </summary>
    event EventHandler? SelectedTabChanged;

    /// <summary>
    /// Raised when the preview tab changes.
    /// </summary>
    event EventHandler? PreviewTabChanged;

    /// <summary>
    /// Shows the given tab.
    /// </summary>
    void Select(IEditorData tab);
}
