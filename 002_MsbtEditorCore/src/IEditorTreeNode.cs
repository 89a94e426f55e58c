namespace MsbtEditor.Core;

/// <summary>
/// A node of the split layout: either a tab group or a split of child nodes.
/// </summary>
public interface IEditorTreeNode
{
    /// <summary>
    /// The child nodes of a split.
    /// </summary>
    IReadOnlyList<IEditorTreeNode> Children { get; }

    /// <summary>
    /// The tab group of a leaf node.
    /// </summary>
    IEditorTabGroup? Tabs { get; }

    /// <summary>
    /// Whether the children are stacked vertically.
    /// </summary>
    bool Vertical { get; }

    /// <summary>
    /// Raised when the node's children change.
    /// </summary>
    event EventHandler? NodeChanged;
}
