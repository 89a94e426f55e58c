namespace MsbtEditor.Core;

/// <summary>
/// Side of a tab group where a new split is placed. Top and Up, Bottom and Down are the same value.
/// </summary>
public enum SplitDirection
{
    /// <summary>
    /// No split.
    /// </summary>
    None,
    /// <summary>
    /// Left of the group.
    /// </summary>
    Left,
    /// <summary>
    /// Right of the group.
    /// </summary>
    Right,
    /// <summary>
    /// Above the group.
    /// </summary>
    Up,
    /// <summary>
    /// Below the group.
    /// </summary>
    Down,
    /// <summary>
    /// Same as Up.
    /// </summary>
    Top = Up,
    /// <summary>
    /// Same as Down.
    /// </summary>
    Bottom = Down
}
