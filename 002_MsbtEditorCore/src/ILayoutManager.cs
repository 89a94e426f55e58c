namespace MsbtEditor.Core;

/// <summary>
/// Shows and hides the side panels.
/// </summary>
public interface ILayoutManager
{
    /// <summary>
    /// Whether the left panel is shown.
    /// </summary>
    bool LeftPanelVisible { get; }

    /// <summary>
    /// Whether the right panel is shown.
    /// </summary>
    bool RightPanelVisible { get; }

    /// <summary>
    /// Raised when a panel is shown or hidden.
    /// </summary>
    event EventHandler? LayoutChanged;

    /// <summary>
    /// Whether the panel is shown.
    /// </summary>
    bool IsVisible(PanelPosition position);

    /// <summary>
    /// Shows the panel.
    /// </summary>
    void ShowPanel(PanelPosition position);

    /// <summary>
    /// Hides the panel.
    /// </summary>
    void HidePanel(PanelPosition position);

    /// <summary>
    /// Shows the panel when hidden and hides it when shown.
    /// </summary>
    void TogglePanel(PanelPosition position);
}
