namespace MsbtEditor.Core;

/// <summary>
/// Side panel of the main layout.
/// </summary>
public enum PanelPosition
{
    /// <summary>
    /// The left panel.
    /// </summary>
    Left,
    /// <summary>
    /// The right panel.
    /// </summary>
    Right
}
