namespace MsbtEditor.Core;

/// <summary>
/// Manages the editor tabs, their groups and the split layout.
/// </summary>
public interface IEditorService
{
    /// <summary>
    /// Root of the split layout.
    /// </summary>
    IEditorTreeNode RootNode { get; }

    /// <summary>
    /// All tab groups.
    /// </summary>
    IEnumerable<IEditorTabGroup> TabGroups { get; }

    /// <summary>
    /// The focused tab group.
    /// </summary>
    IEditorTabGroup ActiveTabGroup { get; }

    /// <summary>
    /// The selected tab of the focused group.
    /// </summary>
    IEditorData? ActiveTab { get; }

    /// <summary>
    /// Raised when ActiveTab changes.
    /// </summary>
    event EventHandler? ActiveTabChanged;

    /// <summary>
    /// The factories that handle the given file type.
    /// </summary>
    IReadOnlyCollection<IEditorFactory> GetFactories(Type fileType);

    /// <summary>
    /// The first factory for the given file type, or null.
    /// </summary>
    IEditorFactory? GetDefaultFactory(Type fileType);

    /// <summary>
    /// Whether any factory handles the given file type.
    /// </summary>
    bool HasFactory(Type fileType);

    /// <summary>
    /// Focuses the given tab group.
    /// </summary>
    void SetActiveTabGroup(IEditorTabGroup tabGroup);

    /// <summary>
    /// Opens a tab in the group, optionally as preview.
    /// </summary>
    Task LoadTab(IEditorData tab, IEditorTabGroup tabGroup, bool asPreview = false);

    /// <summary>
    /// Opens a tab in the group at the given index.
    /// </summary>
    Task LoadTab(IEditorData tab, IEditorTabGroup tabGroup, int index);

    /// <summary>
    /// Opens a tab in a new split beside the group.
    /// </summary>
    Task LoadTab(IEditorData tab, IEditorTabGroup tabGroup, SplitDirection direction);

    /// <summary>
    /// Puts a new tab in place of an old one.
    /// </summary>
    Task ReplaceTab(IEditorData oldTab, IEditorData newTab, IEditorTabGroup tabGroup);

    /// <summary>
    /// Closes a tab in every group.
    /// </summary>
    Task CloseTab(IEditorData tab);

    /// <summary>
    /// Closes a tab in one group.
    /// </summary>
    Task CloseTab(IEditorData tab, IEditorTabGroup tabGroup);

    /// <summary>
    /// Closes tabs in every group.
    /// </summary>
    Task CloseTabs(IEnumerable<IEditorData> tabs);

    /// <summary>
    /// Closes tabs in one group.
    /// </summary>
    Task CloseTabs(IEnumerable<IEditorData> tabs, IEditorTabGroup tabGroup);

    /// <summary>
    /// Closes a group with all its tabs.
    /// </summary>
    Task CloseTabGroup(IEditorTabGroup tabGroup);

    /// <summary>
    /// Moves a tab to another group, at the index or at the end.
    /// </summary>
    Task MoveTab(IEditorData tab, IEditorTabGroup sourceTabGroup, IEditorTabGroup targetTabGroup, int index = -1);

    /// <summary>
    /// Moves a tab into a new split beside the target group.
    /// </summary>
    Task MoveTab(IEditorData tab, IEditorTabGroup sourceTabGroup, IEditorTabGroup targetTabGroup, SplitDirection direction);

    /// <summary>
    /// Opens a copy of a tab in a new split.
    /// </summary>
    Task DuplicateTab(IEditorData tab, IEditorTabGroup tabGroup, SplitDirection direction);

    /// <summary>
    /// Copies a group with its tabs into a new split.
    /// </summary>
    Task DuplicateTabGroup(IEditorTabGroup tabGroup, SplitDirection direction);

    /// <summary>
    /// Whether exactly one open tab remains with this tab's id.
    /// </summary>
    bool IsLastTab(IEditorData tab);

    /// <summary>
    /// The open tabs of a file, one per id.
    /// </summary>
    IReadOnlyCollection<IEditorData> GetAllUniqueTabs(FileData file, bool modifiedOnly = false);

    /// <summary>
    /// All open tabs, one per id.
    /// </summary>
    IReadOnlyCollection<IEditorData> GetAllUniqueTabs(bool modifiedOnly = false);

    /// <summary>
    /// Closes every tab of a file.
    /// </summary>
    Task CloseFile(FileData file);

    /// <summary>
    /// Closes every tab of the files.
    /// </summary>
    Task CloseFiles(IEnumerable<FileData> files);

    /// <summary>
    /// Closes all tabs.
    /// </summary>
    Task CloseAllFiles();
}
