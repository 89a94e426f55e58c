using Microsoft.AspNetCore.Components;

namespace MsbtEditor.Core;

/// <summary>
/// Opens the context menu.
/// </summary>
public interface IContextMenuService
{
    /// <summary>
    /// Opens a menu at the reference element; the callback runs when it closes.
    /// </summary>
    void Open(ContextActionCollection actions, ElementReference reference, MenuPosition position, Action callback,
        bool useReferenceForPosition);

    /// <summary>
    /// Closes the open menu.
    /// </summary>
    void Close();
}

/// <summary>
/// Open overloads without a close callback.
/// </summary>
public static class IContextMenuServiceExtensions
{
    /// <summary>
    /// Opens a menu with no close callback.
    /// </summary>
    public static void Open(this IContextMenuService service, ContextActionCollection actions,
        ElementReference reference, MenuPosition position, bool useReferenceForPosition)
        => service.Open(actions, reference, position, () => { }, useReferenceForPosition);

    /// <summary>
    /// Opens a menu of one group holding the given actions.
    /// </summary>
    public static void Open(this IContextMenuService service, IEnumerable<ContextAction> actions,
        ElementReference reference, MenuPosition position, bool useReferenceForPosition)
        => service.Open(new ContextActionCollection(new ContextActionGroup("default", actions)), reference, position,
            useReferenceForPosition);
}
