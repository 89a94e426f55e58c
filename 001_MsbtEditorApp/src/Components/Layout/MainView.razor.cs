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

/// <summary>
/// Root page with a three-column split: file browser, editor grid and tag glossary. Status bar,
/// dialog host and context menu host sit outside the split.
/// </summary>
[Route("/")]
public class MainView : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "main");
        __builder.AddAttribute(1, "b-e0h6h76qli");
        __builder.OpenComponent<Header>(2);
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\n    ");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "container");
        __builder.AddAttribute(6, "b-e0h6h76qli");
        __builder.OpenComponent<SplitContainer>(7);
        // SnapOffset is set to 0 for the split.
        __builder.AddComponentParameter(8, "SnapOffset", 0);
        __builder.AddAttribute(9, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder2)
        {
            __builder2.OpenComponent<SplitPanel>(10);
            // The three Size values total 100 (20 + 60 + 20).
            __builder2.AddComponentParameter(11, "Size", 20);
            __builder2.AddComponentParameter(12, "MinSize", 150);
            __builder2.AddComponentParameter(13, "Order", 0);
            __builder2.AddAttribute(14, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder3)
            {
                __builder3.OpenComponent<FileBrowserPanel>(15);
                __builder3.CloseComponent();
            });
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(16, "\n            ");
            __builder2.OpenComponent<SplitPanel>(17);
            __builder2.AddComponentParameter(18, "Size", 60);
            __builder2.AddComponentParameter(19, "MinSize", 200);
            __builder2.AddComponentParameter(20, "Order", 1);
            __builder2.AddAttribute(21, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder3)
            {
                __builder3.OpenComponent<EditorGrid>(22);
                __builder3.AddComponentParameter(23, "Node", EditorService.RootNode);
                __builder3.CloseComponent();
            });
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(24, "\n            ");
            __builder2.OpenComponent<SplitPanel>(25);
            __builder2.AddComponentParameter(26, "Size", 20);
            // The glossary panel starts disabled, which matches _rightPanelVisible starting false.
            // OnLayoutChanged toggles it later.
            __builder2.AddComponentParameter(27, "Disabled", true);
            __builder2.AddComponentParameter(28, "Order", 2);
            __builder2.AddAttribute(29, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder3)
            {
                __builder3.OpenComponent<TagGlossaryPanel>(30);
                __builder3.CloseComponent();
            });
            // The reference is kept so OnLayoutChanged can call Enable and Disable on this panel.
            __builder2.AddComponentReferenceCapture(31, delegate (object __value)
            {
                _glossaryPanel = (SplitPanel)__value;
            });
            __builder2.CloseComponent();
        });
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(32, "\n    ");
        __builder.OpenComponent<StatusBar>(33);
        __builder.CloseComponent();
        __builder.AddMarkupContent(34, "\n    ");
        __builder.OpenComponent<DialogProvider>(35);
        __builder.CloseComponent();
        __builder.AddMarkupContent(36, "\n    ");
        __builder.OpenComponent<ContextMenuProvider>(37);
        __builder.CloseComponent();
        __builder.CloseElement();
    }

    protected override void OnInitialized()
        => LayoutManager.LayoutChanged += OnLayoutChanged;

    /// <summary>
    /// Acts only when the visibility actually changes, so repeated LayoutChanged events with the
    /// same value make no Enable or Disable call. Assumes a first render has already captured
    /// _glossaryPanel.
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

    /// <summary>
    /// Must stay false to match the glossary panel's initial Disabled = true.
    /// </summary>
    private bool _rightPanelVisible = false;
}
