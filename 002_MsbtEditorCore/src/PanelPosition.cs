namespace MsbtEditor.Core;

/// <summary>
/// Side panel of the main layout.
/// </summary>
public enum PanelPosition
{
    Left,
    Right
}
