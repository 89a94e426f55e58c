/*
 * Renders one node of an editor layout tree, recursing down the tree. A node with a tab group
 * becomes a single EditorView. Otherwise its children go into a SplitContainer with one SplitPanel
 * per child, and each panel hosts a nested EditorGrid for that child. A node with neither tabs nor
 * children renders only the empty container div. Each instance subscribes to its node's
 * NodeChanged event when initialized and unsubscribes in Dispose, so changes to the tree re-render
 * the affected grid.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Layout;

namespace MsbtEditor.App.Components.Editor;

public partial class EditorGrid :  ComponentBase, IDisposable
{
    private const string CssScope = "b-bz2n3c3bn0";

    [Parameter][EditorRequired] public required IEditorTreeNode Node { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");
        builder.AddAttribute(2, CssScope);

        // Tabs take precedence, so any children of a node with a tab group are not rendered.
        if (Node.Tabs is not null)
        {
            builder.OpenComponent<EditorView>(3);
            builder.AddComponentParameter(4, "TabGroup", Node.Tabs);
            // Keying by the tab group makes Blazor replace the EditorView rather than reuse it
            // with new parameters when a different group is assigned.
            builder.SetKey(Node.Tabs);
            builder.CloseComponent();
        }
        else if (Node.Children.Count > 0)
        {
            RenderFragment panels = BuildPanels;

            builder.OpenComponent<SplitContainer>(5);
            builder.AddComponentParameter(6, "Vertical", Node.Vertical);
            builder.AddComponentParameter(7, "SnapOffset", 0);
            // The panels are passed as ChildContent, so they are built inside the SplitContainer's
            // own render.
            builder.AddAttribute(8, "ChildContent", panels);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    private void BuildPanels(RenderTreeBuilder builder)
    {
        for (var index = 0; index < Node.Children.Count; index++)
        {
            var child = Node.Children[index];
            // Only panels after the first get a direction class: under a vertical node, the first
            // child gets an empty class and the second gets "editor-panel-vertical".
            var panelClass = index > 0
                ? "editor-panel-" + (Node.Vertical ? "vertical" : "horizontal")
                : string.Empty;

            // child is a fresh local in each iteration, so every fragment renders its own child
            // rather than the last one.
            RenderFragment content = inner =>
            {
                inner.OpenComponent<EditorGrid>(14);
                inner.AddComponentParameter(15, "Node", child);
                // Keying by the child node keeps each nested grid, and its subscription, attached
                // to the same node when children are inserted, removed or reordered.
                inner.SetKey(child);
                inner.CloseComponent();
            };

            builder.OpenComponent<SplitPanel>(9);
            builder.AddComponentParameter(10, "Order", index);
            // Every panel has the same minimum size of 100, whatever its position or direction.
            builder.AddComponentParameter(11, "MinSize", 100);
            builder.AddComponentParameter(12, "Class", panelClass);
            builder.AddAttribute(13, "ChildContent", content);
            builder.CloseComponent();
        }
    }

    protected override void OnInitialized()
    {
        Node.NodeChanged += OnNodeChanged;
    }
    
    private void OnNodeChanged(object? sender, EventArgs args)
    {
        InvokeAsync(StateHasChanged);
    }
    
    public void Dispose()
    {
        Node.NodeChanged -= OnNodeChanged;
    }
}
