/*
 * Lays out the main page: the header on top, then a three-panel split container holding the file
 * browser, the editor grid for the editor service's root node and the tag glossary. The status bar
 * and the dialog and context menu hosts follow. The glossary's SplitPanel is captured so that
 * layout manager changes can enable or disable it, and the component stops listening when
 * disposed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MsbtEditor.App.Components.ContextMenu;
using MsbtEditor.App.Components.Dialogs.Base;
using MsbtEditor.App.Components.Editor;
using MsbtEditor.App.Components.Panels;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Layout;
using MsbtEditor.Providers.Components.Panels;
using System;

namespace MsbtEditor.App.Components.Layout;

[Route("/")]
public class MainView : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "main");
        builder.AddAttribute(1, "b-e0h6h76qli");
        builder.OpenComponent<Header>(2);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n    ");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "container");
        builder.AddAttribute(6, "b-e0h6h76qli");
        builder.OpenComponent<SplitContainer>(7);
        builder.AddComponentParameter(8, "SnapOffset", 0);
        // Panels are ordered 0 to 2 with sizes 20, 60 and 20; the file browser gets a minimum size
        // of 150, the editor 200, and the glossary is given none.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder panels)
        {
            panels.OpenComponent<SplitPanel>(10);
            panels.AddComponentParameter(11, "Size", 20);
            panels.AddComponentParameter(12, "MinSize", 150);
            panels.AddComponentParameter(13, "Order", 0);
            panels.AddAttribute(14, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder content)
            {
                content.OpenComponent<FileBrowserPanel>(15);
                content.CloseComponent();
            });
            panels.CloseComponent();
            panels.AddMarkupContent(16, "\n            ");
            panels.OpenComponent<SplitPanel>(17);
            panels.AddComponentParameter(18, "Size", 60);
            panels.AddComponentParameter(19, "MinSize", 200);
            panels.AddComponentParameter(20, "Order", 1);
            panels.AddAttribute(21, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder content)
            {
                content.OpenComponent<EditorGrid>(22);
                content.AddComponentParameter(23, "Node", EditorService.RootNode);
                content.CloseComponent();
            });
            panels.CloseComponent();
            panels.AddMarkupContent(24, "\n            ");
            panels.OpenComponent<SplitPanel>(25);
            panels.AddComponentParameter(26, "Size", 20);
            // The glossary starts disabled, matching the initial false of _rightPanelVisible, so
            // the first layout change that reports the right panel visible enables it.
            panels.AddComponentParameter(27, "Disabled", true);
            panels.AddComponentParameter(28, "Order", 2);
            panels.AddAttribute(29, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder content)
            {
                content.OpenComponent<TagGlossaryPanel>(30);
                content.CloseComponent();
            });
            // This captured panel is the one OnLayoutChanged toggles; the field is assigned when
            // the panel renders.
            panels.AddComponentReferenceCapture(31, delegate (object value)
            {
                _glossaryPanel = (SplitPanel)value;
            });
            panels.CloseComponent();
        });
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(32, "\n    ");
        builder.OpenComponent<StatusBar>(33);
        builder.CloseComponent();
        builder.AddMarkupContent(34, "\n    ");
        builder.OpenComponent<DialogProvider>(35);
        builder.CloseComponent();
        builder.AddMarkupContent(36, "\n    ");
        builder.OpenComponent<ContextMenuProvider>(37);
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override void OnInitialized()
        => LayoutManager.LayoutChanged += OnLayoutChanged;

    /// <summary>
    /// Acts only when RightPanelVisible differs from the cached value, so repeated events with the
    /// same state skip Enable and Disable. For example, a false-to-true change enables the panel
    /// once, and a second true does nothing.
    /// </summary>
    private void OnLayoutChanged(object sender, EventArgs args)
    {
        if (_rightPanelVisible == LayoutManager.RightPanelVisible)
            return;

        _rightPanelVisible = LayoutManager.RightPanelVisible;

        if (_rightPanelVisible)
        {
            _glossaryPanel.Enable();
            return;
        }

        _glossaryPanel.Disable();
    }

    public void Dispose()
        => LayoutManager.LayoutChanged -= OnLayoutChanged;

    [Inject]
    private ILayoutManager LayoutManager { get; set; }
    [Inject]
    private IEditorService EditorService { get; set; }

    private SplitPanel _glossaryPanel;

    private bool _rightPanelVisible = false;
}
