namespace MsbtEditor.Core;

/// <summary>
/// Where a context menu opens relative to its anchor element.
/// </summary>
public enum MenuPosition
{
    /// <summary>
    /// Below the anchor, left edges aligned.
    /// </summary>
    Below,
    /// <summary>
    /// Right of the anchor, top edges aligned.
    /// </summary>
    RightTop,
    /// <summary>
    /// Over the anchor, top left corners aligned.
    /// </summary>
    ExactLeftTop
}
