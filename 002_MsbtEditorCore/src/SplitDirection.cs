namespace MsbtEditor.Core;

/// <summary>
/// Side of a tab group where a new split is placed. Top and Up, Bottom and Down are the same value.
/// </summary>
public enum SplitDirection
{
    None,
    Left,
    Right,
    Up,
    Down,
    Top = Up,
    Bottom = Down
}
