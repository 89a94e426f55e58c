/*
 * Renders the tab strip of one tab group, with each tab in a draggable wrapper that hosts an
 * EditorTab. While the drag-drop service reports a drag, drop areas appear on both sides of every
 * tab and after the last one. A drop either loads the dragged file into this group or moves the
 * dragged tab from its source group, at the index of that area. After the first render a
 * JavaScript module is imported, and its "setup" is run on the tab list element. _isSetUp records
 * that setup ran, is cleared when the group empties, and OnParametersSetAsync repeats setup once
 * tabs exist again. Event subscriptions made in OnInitialized are removed in DisposeAsync.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MsbtEditor.Core;
using System;
using System.Threading.Tasks;

namespace MsbtEditor.App.Components.Editor;

public class EditorTabList : ComponentBase, IAsyncDisposable
{
    private const string CssScope = "b-b2n303m12a";

    [Parameter][EditorRequired] public IEditorTabGroup TabGroup { get; set; }

    [Inject] private IJSRuntime JsRuntime { get; set; }
    [Inject] private IFileDragDropService FileDragDropService { get; set; }
    [Inject] private IEditorService EditorService { get; set; }
    [Inject] private IAppStateService AppStateService { get; set; }
    [Inject] private IDialogService DialogService { get; set; }


    /// <summary>
    /// Reference to the tab list div, captured while rendering and passed to the module's setup.
    /// </summary>
    private ElementReference _tabList;


    /// <summary>
    /// Stays null until the import in the first OnAfterRenderAsync completes, and
    /// OnParametersSetAsync does nothing before then.
    /// </summary>
    private IJSObjectReference _jsModule;
    private bool _isSetUp;


    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "tab-list");
        builder.AddAttribute(2, CssScope);
        builder.AddElementReferenceCapture(3, value => _tabList = value);

        for (var i = 0; i < TabGroup.Tabs.Count; i++)
        {
            // A for-loop variable is shared by every closure made in the loop, so each drop
            // handler needs this copy. Without it every handler would see the final value,
            // Tabs.Count.
            var index = i;
            var tab = TabGroup.Tabs[index];

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "tab-wrapper");
            builder.AddAttribute(6, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => OnTabDragStart(tab)));
            builder.AddAttribute(7, "ondragend", EventCallback.Factory.Create<DragEventArgs>(this, OnTabDragEnd));
            builder.AddAttribute(8, "draggable", "true");
            builder.AddAttribute(9, CssScope);

            // Each tab gets two drop areas, one that inserts before it (index) and one that
            // inserts after it (index + 1). With tabs A and B, dropping on A's second area or on
            // B's first area both give index 1.
            if (FileDragDropService.IsDragging)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "drop-overlay");
                builder.AddAttribute(12, CssScope);

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "drop-area");
                builder.AddEventPreventDefaultAttribute(15, "ondrop", true);
                builder.AddAttribute(16, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnTabDropped(index)));
                builder.AddAttribute(17, CssScope);
                builder.CloseElement();

                builder.AddMarkupContent(18, "\n                    ");

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "drop-area");
                builder.AddEventPreventDefaultAttribute(21, "ondrop", true);
                builder.AddAttribute(22, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnTabDropped(index + 1)));
                builder.AddAttribute(23, CssScope);
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.OpenComponent<EditorTab>(24);
            builder.AddComponentParameter(25, "TabGroup", TabGroup);
            builder.AddComponentParameter(26, "Data", tab);
            // Keying EditorTab by its tab data keeps each component instance with its tab when
            // tabs are reordered or moved, instead of reusing instances by position.
            builder.SetKey(tab);
            builder.CloseComponent();

            builder.CloseElement();
        }

        // The trailing area appends, because Tabs.Count is one past the last index.
        if (FileDragDropService.IsDragging)
        {
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "drop-area");
            builder.AddEventPreventDefaultAttribute(29, "ondrop", true);
            builder.AddAttribute(30, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnTabDropped(TabGroup.Tabs.Count)));
            builder.AddAttribute(31, CssScope);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // The handlers re-render through InvokeAsync, so events raised off the renderer's context
        // still update the component.
        TabGroup.TabsChanged += OnTabsChanged;
        TabGroup.SelectedTabChanged += OnStateChanged;
        TabGroup.PreviewTabChanged += OnStateChanged;

        FileDragDropService.DragStarted += OnStateChanged;
        FileDragDropService.DragCompleted += OnStateChanged;
    }

    protected override async Task OnParametersSetAsync()
    {
        if (_jsModule == null || !_tabList.IsInitialized())
            return;

        // This parses as `_isSetUp == (Count > 0)`. It skips when setup already ran and tabs
        // exist, or when there are no tabs and setup was reset. Setup runs when tabs exist but
        // setup has not run.
        if (_isSetUp == TabGroup.Tabs.Count > 0)
            return;

        await _jsModule.InvokeVoidAsync("setup", _tabList);
        _isSetUp = true;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Element references are only filled after a render, so the module is imported once, on
        // the first render.
        if (!firstRender) return;

        _jsModule = await JsRuntime.InvokeAsync<IJSObjectReference>("import",
            "./Components/Editor/EditorTabList.razor.js");

        // If the reference is not yet initialized, _isSetUp stays false and OnParametersSetAsync
        // runs setup on a later parameter update.
        if (_tabList.IsInitialized())
        {
            await _jsModule.InvokeVoidAsync("setup", _tabList);
            _isSetUp = true;
        }
    }

    private void OnStateChanged(object sender, EventArgs args) => InvokeAsync(StateHasChanged);

    private void OnTabsChanged(object sender, EventArgs args)
    {
        // Clearing the flag when the last tab goes lets OnParametersSetAsync run setup again once
        // tabs are added.
        if (TabGroup.Tabs.Count == 0)
            _isSetUp = false;

        InvokeAsync(StateHasChanged);
    }

    private void OnTabDragStart(IEditorData tab) =>
        FileDragDropService.Start(tab, TabGroup);

    private void OnTabDragEnd() => FileDragDropService.Clear();

    /// <summary>
    /// A dropped file takes precedence over a dragged tab. A tab move needs both the tab and its
    /// source group. The drag state is cleared once the load or move has completed or failed.
    /// </summary>
    private async void OnTabDropped(int index)
    {
        try
        {
            // The drag may already have been cleared, for example by the tab's dragend, and then
            // the drop does nothing.
            if (!FileDragDropService.IsDragging)
                return;

            var file = FileDragDropService.File;
            var tab = FileDragDropService.EditorData;
            var fromGroup = FileDragDropService.TabGroup;

            if (file != null)
            {
                await AppStateService.LoadEditorData(file, TabGroup, index);
            }
            else if (tab != null && fromGroup != null)
            {
                await EditorService.MoveTab(tab, fromGroup, TabGroup, index);
            }

            FileDragDropService.Clear();
        }
        catch (Exception ex)
        {
            FileDragDropService.Clear();
            // The method is async void, so no caller can observe an exception, and the failure is
            // reported here in a dialog instead.
            await DialogService.ShowMessageDialog($"Failed to drop tab: {ex.Message}", StatusType.Error);
        }
    }

    /// <summary>
    /// Removes every subscription made in OnInitialized, then disposes the imported JavaScript
    /// module.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        TabGroup.TabsChanged -= OnTabsChanged;
        TabGroup.SelectedTabChanged -= OnStateChanged;
        TabGroup.PreviewTabChanged -= OnStateChanged;

        FileDragDropService.DragStarted -= OnStateChanged;
        FileDragDropService.DragCompleted -= OnStateChanged;

        return _jsModule.TryDisposeAsync();
    }
}
