/*
 * Keeps at most one context menu open. Open closes any current menu, stores the sorted actions,
 * placement data and a close callback, then raises Opened. Close raises Closed and runs that
 * callback.
 */
using Microsoft.AspNetCore.Components;
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class ContextMenuService : IContextMenuService
{
    private MenuData? _currentData;
    private Action? _callback;

    internal event EventHandler<MenuData>? Opened;
    internal event EventHandler? Closed;

    public void Open(ContextActionCollection actions, ElementReference reference, MenuPosition position,
                     Action callback, bool useReferenceForPosition)
    {
        // Closing first runs the replaced menu's callback, so each opened menu gets its callback
        // once.
        Close();

        _currentData = new MenuData
        {
            Reference = reference,
            Position = position,
            UseReferenceForPosition = useReferenceForPosition,
            Actions = actions.ToSorted()
        };

        _callback = callback;

        Opened?.Invoke(this, _currentData);
    }

    public void Close()
    {
        if (_currentData is null)
        {
            return;
        }

        _currentData = null;

        Closed?.Invoke(this, EventArgs.Empty);

        _callback!();
    }
}
