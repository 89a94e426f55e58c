/*
 * Renders the top menu bar, with File, Data and View buttons and an Editor button that appears
 * only when the active tab offers actions, and opens a context menu below the pressed button. Each
 * button's captured element reference serves as its identity: GetActions maps a reference to its
 * action provider, and _currentElement records which menu is open. Once a menu is open, hovering
 * another button swaps menus, and the _switching and _closing flags coordinate these opens with
 * the close callback given to the context menu service. The bar re-renders on active tab and zoom
 * changes.
 */
using AeonSake.Blazor.Icons.Lucide;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MsbtEditor.Core;
using MsbtEditor.Core.Components;
using MsbtEditor.Core.Components.Icons;
using System;
using System.Threading.Tasks;

namespace MsbtEditor.App.Components.Layout;

public class Header : ComponentBase, IDisposable
{
    /// <summary>
    /// The left edge holds a spacer on macOS and the app icon elsewhere, and the right edge gets a
    /// spacer only on Windows or Linux; the three fixed buttons always render, while the Editor
    /// button depends on _editorActionsCount.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "header");
        // The zoom factor is read on every render and exposed as a CSS variable, which is why
        // OnZoomChanged only needs to request a re-render.
        builder.AddAttribute(2, "style", "--zoom-factor:" + BrowserContextService.CurrentZoom);
        builder.AddAttribute(3, "b-lr027biutd");
        if (OperatingSystem.IsMacOS())
        {
            builder.AddMarkupContent(4, "<div class=\"macos-spacer\" b-lr027biutd></div>");
        }
        else
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "icon");
            builder.AddAttribute(7, "b-lr027biutd");
            builder.OpenComponent<AppIcon>(8);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "control-container");
        builder.AddAttribute(11, "b-lr027biutd");
        builder.OpenElement(12, "button");
        builder.AddAttribute(13, "class", "item");
        // Menus open on mousedown, and each handler passes the button's captured reference so the
        // shared methods can tell the buttons apart by element id.
        builder.AddAttribute<MouseEventArgs>(14, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            OnItemClicked(_fileButton);
        }));
        builder.AddAttribute<MouseEventArgs>(15, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            OnItemHovered(_fileButton);
        }));
        builder.AddAttribute(16, "b-lr027biutd");
        // The field is filled only after the element renders; until then it holds a default
        // reference, which IsEqual never reports as equal.
        builder.AddElementReferenceCapture(17, delegate(ElementReference value)
        {
            _fileButton = value;
        });
        builder.AddContent(18, "File");
        builder.CloseElement();
        builder.AddMarkupContent(19, "\n        ");
        builder.OpenElement(20, "button");
        builder.AddAttribute(21, "class", "item");
        builder.AddAttribute<MouseEventArgs>(22, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            OnItemClicked(_dataButton);
        }));
        builder.AddAttribute<MouseEventArgs>(23, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            OnItemHovered(_dataButton);
        }));
        builder.AddAttribute(24, "b-lr027biutd");
        builder.AddElementReferenceCapture(25, delegate(ElementReference value)
        {
            _dataButton = value;
        });
        builder.AddContent(26, "Data");
        builder.CloseElement();
        builder.AddMarkupContent(27, "\n        ");
        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "class", "item");
        builder.AddAttribute<MouseEventArgs>(30, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            OnItemClicked(_viewButton);
        }));
        builder.AddAttribute<MouseEventArgs>(31, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            OnItemHovered(_viewButton);
        }));
        builder.AddAttribute(32, "b-lr027biutd");
        builder.AddElementReferenceCapture(33, delegate(ElementReference value)
        {
            _viewButton = value;
        });
        builder.AddContent(34, "View");
        builder.CloseElement();
        if (_editorActionsCount > 0)
        {
            builder.OpenElement(35, "button");
            builder.AddAttribute(36, "class", "item");
            builder.AddAttribute<MouseEventArgs>(37, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                OnItemClicked(_editorButton);
            }));
            builder.AddAttribute<MouseEventArgs>(38, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                OnItemHovered(_editorButton);
            }));
            builder.AddAttribute(39, "b-lr027biutd");
            builder.AddElementReferenceCapture(40, delegate(ElementReference value)
            {
                _editorButton = value;
            });
            builder.AddContent(41, "Editor");
            builder.CloseElement();
        }
        builder.CloseElement();
        if (OperatingSystem.IsWindows())
        {
            builder.AddMarkupContent(42, "<div class=\"windows-spacer\" b-lr027biutd></div>");
        }
        else if (OperatingSystem.IsLinux())
        {
            builder.AddMarkupContent(43, "<div class=\"linux-spacer\" b-lr027biutd></div>");
        }
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {

        // A null active tab counts as zero actions, so the Editor button stays hidden until a tab
        // with actions is active; OnActiveTabChanged repeats this computation.
        _editorActionsCount = EditorService.ActiveTab is not null ? HeaderEditorContextActionProvider.GetActions(EditorService.ActiveTab).Count : 0;

        EditorService.ActiveTabChanged += OnActiveTabChanged;
        BrowserContextService.ZoomChanged += OnZoomChanged;

    }

    private void OnActiveTabChanged(object sender, EventArgs args)
    {
        _editorActionsCount = EditorService.ActiveTab is not null ? HeaderEditorContextActionProvider.GetActions(EditorService.ActiveTab).Count : 0;
        // InvokeAsync runs the re-render on the renderer's context, whichever thread raised the
        // event.
        InvokeAsync(StateHasChanged);
    }

    private void OnZoomChanged(object sender, EventArgs args)
        => InvokeAsync(StateHasChanged);

    /// <summary>
    /// The Editor match also requires an active tab, and no match yields an empty collection, which
    /// both callers treat as nothing to open.
    /// </summary>
    private ContextActionCollection GetActions(ElementReference reference)
    {
        if (IsEqual(reference, _fileButton))
            return HeaderFileContextActionProvider.GetActions();

        if (IsEqual(reference, _dataButton))
            return HeaderDataContextActionProvider.GetActions();

        if (IsEqual(reference, _viewButton))
            return HeaderViewContextActionProvider.GetActions();

        if (IsEqual(reference, _editorButton) && EditorService.ActiveTab is not null)
            return HeaderEditorContextActionProvider.GetActions(EditorService.ActiveTab);

        return [];
    }

    /// <summary>
    /// A press on the button whose menu is open does nothing here. If OnContextClosed has just set
    /// _closing, the press is consumed and the flag cleared, so the mousedown that dismissed a menu
    /// does not reopen it at once. Otherwise the menu opens with _switching cleared, so its later
    /// close resets the open state.
    /// </summary>
    private void OnItemClicked(ElementReference reference)
    {
        if (IsCurrent(reference))
            return;

        if (_closing)
        {
            _closing = false;
            return;
        }

        ContextActionCollection actions = GetActions(reference);
        if (!actions.HasActions())
            return;

        _switching = false;
        _currentElement = reference;
        ContextMenuService.Open(actions, reference, MenuPosition.Below, OnContextClosed, useReferenceForPosition: true);
    }

    /// <summary>
    /// Hovering switches menus only while one is open and the hovered button differs. _switching is
    /// set first, so if the replaced menu's close callback fires, it returns early instead of
    /// clearing _currentElement.
    /// </summary>
    private void OnItemHovered(ElementReference reference)
    {
        if (!_currentElement.IsInitialized() || IsCurrent(reference))
            return;

        ContextActionCollection actions = GetActions(reference);
        if (!actions.HasActions())
            return;

        _switching = true;
        _currentElement = reference;
        ContextMenuService.Open(actions, reference, MenuPosition.Below, OnContextClosed, useReferenceForPosition: true);
    }

    /// <summary>
    /// Only the first reference must be initialized, so two default references compare unequal;
    /// because IsCurrent passes _currentElement first, it is false whenever no menu is open.
    /// </summary>
    private static bool IsEqual(ElementReference reference1, ElementReference reference2)
        => reference1.IsInitialized() && string.Equals(reference1.Id, reference2.Id);

    private bool IsCurrent(ElementReference reference)
        => IsEqual(_currentElement, reference);

    /// <summary>
    /// A close caused by a hover switch only clears the flag. A real close forgets the open button
    /// and starts the window in which OnItemClicked swallows one press.
    /// </summary>
    private void OnContextClosed()
    {
        if (_switching)
        {
            _switching = false;
            return;
        }

        _currentElement = default;

        // NOTE: Delays the close so onitemClicked can process it
        _closing = true;
        InvokeAsync(StateHasChanged);
        // The task is discarded; if no press arrives within 100 ms, the continuation clears
        // _closing so the next press opens a menu normally.
        var _ = Task.Delay(100).ContinueWith(_ => _closing = false);
    }

    /// <summary>
    /// Detaches both handlers so the services stop calling into the disposed component.
    /// </summary>
    public void Dispose()
    {
        EditorService.ActiveTabChanged -= OnActiveTabChanged;
        BrowserContextService.ZoomChanged -= OnZoomChanged;
    }

    [Inject]
    private IBrowserContextService BrowserContextService { get; set; }
    [Inject]
    private IHeaderEditorContextActionProvider HeaderEditorContextActionProvider { get; set; }
    [Inject]
    private IHeaderViewContextActionProvider HeaderViewContextActionProvider { get; set; }
    [Inject]
    private IHeaderDataContextActionProvider HeaderDataContextActionProvider { get; set; }
    [Inject]
    private IHeaderFileContextActionProvider HeaderFileContextActionProvider { get; set; }
    [Inject]
    private IContextMenuService ContextMenuService { get; set; }
    [Inject]
    private IEditorService EditorService { get; set; }

    private ElementReference _fileButton;
    private ElementReference _dataButton;
    private ElementReference _viewButton;
    private ElementReference _editorButton;

    private ElementReference _currentElement;
    private int _editorActionsCount;

    private bool _switching = false;
    private bool _closing = false;
}
