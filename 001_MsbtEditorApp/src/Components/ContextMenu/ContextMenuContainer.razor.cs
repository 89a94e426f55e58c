/*
 * Renders a context menu as one container div holding each group's actions, with an hr before
 * every non-empty group except the first and empty groups skipped. An action that has a click
 * handler becomes a button that raises OnClick with that action. An action without one becomes a
 * plain div. OnParametersSet runs before rendering and computes _hasIcons. When any action in any
 * group has an icon, rows without one get a spacer so that all labels line up.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MsbtEditor.Core;
using System.Linq;

namespace MsbtEditor.App.Components.ContextMenu;

public class ContextMenuContainer : ComponentBase
{
    /// <summary>
    /// Scoped-CSS attribute added to every element and every markup string, so the component's
    /// isolated styles match them.
    /// </summary>
    private const string CssScope = "b-l8o8hld0dl";

    /// <summary>
    /// Each group is read for its Actions and its Active flag, and an action shows as active only
    /// when both the group and the action are active.
    /// </summary>
    [Parameter][EditorRequired] public ContextActionGroup[] Groups { get; set; } = [];
    [Parameter] public EventCallback<ContextAction> OnClick { get; set; }


    /// <summary>
    /// True when at least one action across all groups has an icon. It is recomputed in
    /// OnParametersSet and read for every row while rendering.
    /// </summary>
    private bool _hasIcons;


    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");
        builder.AddAttribute(2, CssScope);

        var rendered = false;
        for (var i = 0; i < Groups.Length; i++)
        {
            var group = Groups[i];
            // Actions is turned into an array once, so the empty check and the loop below see the
            // same items.
            var actions = group.Actions.ToArray();

            if (actions.Length == 0)
                continue;

            // A separator precedes every rendered group but the first.
            if (rendered)
                builder.AddMarkupContent(3, "<hr " + CssScope + ">");
            rendered = true;

            foreach (var action in actions)
            {
                // With no handler the row is a non-interactive div, and only the "disabled" class
                // marks it inactive.
                if (action.OnClick == null)
                {
                    builder.OpenElement(4, "div");
                    builder.AddAttribute(5, "class", "action" + (group.Active && action.Active ? "" : " disabled"));
                    builder.AddAttribute(6, CssScope);

                    if (action.Icon != null)
                        builder.AddContent(7, action.Icon.Build("icon"));
                    else if (_hasIcons)
                        builder.AddMarkupContent(8, "<span class=\"icon-spacer\" " + CssScope + "></span>");

                    builder.OpenElement(9, "span");
                    builder.AddAttribute(10, "class", "label");
                    builder.AddAttribute(11, CssScope);
                    builder.AddContent(12, action.Label);
                    builder.CloseElement();

                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(13, "button");
                    builder.AddAttribute(14, "class", "action");
                    builder.AddAttribute(15, "disabled", !group.Active || !action.Active);
                    // The lambda captures this iteration's action, so each button reports its own
                    // action through OnClick.
                    builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync(action)));
                    builder.AddAttribute(17, CssScope);

                    if (action.Icon != null)
                        builder.AddContent(18, action.Icon.Build("icon"));
                    else if (_hasIcons)
                        builder.AddMarkupContent(19, "<span class=\"icon-spacer\" " + CssScope + "></span>");

                    builder.OpenElement(20, "span");
                    builder.AddAttribute(21, "class", "label");
                    builder.AddAttribute(22, CssScope);
                    builder.AddContent(23, action.Label);
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
        }

        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // Reset first, so a new set of groups with no icons clears a true value left from earlier
        // parameters.
        _hasIcons = false;

        foreach (var group in Groups)
        {
            foreach (var action in group.Actions)
            {
                if (action.Icon != null)
                {
                    _hasIcons = true;
                    // One icon is enough to need spacers, so the search stops at the first one.
                    return;
                }
            }
        }
    }
}
