namespace MsbtEditor.Core;

/// <summary>
/// Where a context menu opens relative to its anchor element.
/// </summary>
public enum MenuPosition
{
    Below,
    RightTop,
    ExactLeftTop
}
