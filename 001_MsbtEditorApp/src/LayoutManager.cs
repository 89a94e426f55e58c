/*
 * Tracks whether the left and right panels are visible and raises LayoutChanged for listeners.
 * ShowPanel and HidePanel return early without raising the event when the panel is already in the
 * requested state. TogglePanel always flips the flag and always raises the event. Any position
 * other than Left or Right throws before a flag changes or the event fires.
 */
using System;
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class LayoutManager : ILayoutManager
{
    /// <summary>
    /// Initial layout: left panel shown, right panel hidden.
    /// </summary>
    public bool LeftPanelVisible { get; private set; } = true;
    public bool RightPanelVisible { get; private set; }

    public event EventHandler? LayoutChanged;

    public bool IsVisible(PanelPosition position) => position switch
    {
        PanelPosition.Left => LeftPanelVisible,
        PanelPosition.Right => RightPanelVisible,
        _ => throw new ArgumentOutOfRangeException(nameof(position), position, null)
    };

    /// <summary>
    /// Example: showing an already visible left panel returns at once, so subscribers are not
    /// notified of a change that did not happen.
    /// </summary>
    public void ShowPanel(PanelPosition position)
    {
        switch (position)
        {
            case PanelPosition.Left:
                if (LeftPanelVisible)
                    return;
                LeftPanelVisible = true;
                break;

            case PanelPosition.Right:
                if (RightPanelVisible)
                    return;
                RightPanelVisible = true;
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(position), position, null);
        }

        LayoutChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Mirrors ShowPanel: the event fires only when a visible panel becomes hidden.
    /// </summary>
    public void HidePanel(PanelPosition position)
    {
        switch (position)
        {
            case PanelPosition.Left:
                if (!LeftPanelVisible)
                    return;
                LeftPanelVisible = false;
                break;

            case PanelPosition.Right:
                if (!RightPanelVisible)
                    return;
                RightPanelVisible = false;
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(position), position, null);
        }

        LayoutChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Unlike Show and Hide there is no early return, so every valid call changes the state and
    /// notifies.
    /// </summary>
    public void TogglePanel(PanelPosition position)
    {
        switch (position)
        {
            case PanelPosition.Left:
                LeftPanelVisible = !LeftPanelVisible;
                break;

            case PanelPosition.Right:
                RightPanelVisible = !RightPanelVisible;
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(position), position, null);
        }

        LayoutChanged?.Invoke(this, EventArgs.Empty);
    }
}
