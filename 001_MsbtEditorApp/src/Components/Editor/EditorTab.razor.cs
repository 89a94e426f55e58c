/*
 * Renders one tab header for an editor data item inside a tab group: a file icon, the file name
 * and a Close action. CSS classes show whether the tab is selected, whether it is the group's
 * preview tab, whether its data is modified, and whether its group is the active one. A click
 * selects the tab in its group, and a right-click opens a context menu below the tab with actions
 * from the context action provider. Handlers added in OnInitialized re-render the tab on
 * selection, preview, active-group and modification events. After every render, the selected tab
 * passes its element to the imported JS module's scrollTo. DisposeAsync removes all four
 * subscriptions and disposes the module.
 */
using AeonSake.Blazor.Icons.Lucide;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Icons;
using MsbtEditor.Core.Components.Inputs;

namespace MsbtEditor.App.Components.Editor;

public partial class EditorTab : ComponentBase, IAsyncDisposable
{
    private const string CssScope = "b-u4sbvjmzi9";

    [Parameter, EditorRequired] public required IEditorTabGroup TabGroup { get; set; }
    [Parameter, EditorRequired] public required IEditorData Data { get; set; }
    
    [Inject] private IJSRuntime JsRuntime { get; set; } = null!;
    [Inject] private IEditorTabContextActionProvider EditorTabContextActionProvider { get; set; } = null!;
    [Inject] private IContextMenuService ContextMenuService { get; set; } = null!;
    [Inject] private IEditorService EditorService { get; set; } = null!;
    [Inject] private IAppStateService AppStateService { get; set; } = null!;
    
    private ElementReference _element;
    private IJSObjectReference? _jsModule;
    
    private ContextAction[] _actions = [];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The leading space sits inside selectedClass, so a tab with no flags yields "tab   " and
        // a selected, modified tab in the active group yields "tab selected  modified ".
        var selectedClass = Data == TabGroup.SelectedTab ? " selected" : "";
        var previewClass = Data == TabGroup.PreviewTab ? "preview" : "";
        var modifiedClass = Data.IsModified ? "modified" : "";
        // Every tab of a group other than the editor service's active group gets "unfocused",
        // including that group's selected tab.
        var focusClass = TabGroup == EditorService.ActiveTabGroup ? "" : "unfocused";

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", $"tab{selectedClass} {previewClass} {modifiedClass} {focusClass}");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTabClicked));
        builder.AddAttribute(3, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, OnTabContext));
        builder.AddAttribute(4, CssScope);
        // The captured reference serves both as the context menu anchor and as the scroll target,
        // and it refers to a real element only after a render has completed.
        builder.AddElementReferenceCapture(5, value => _element = value);

        builder.OpenComponent<FileIcon>(6);
        builder.AddComponentParameter(7, "File", Data.File);
        builder.AddComponentParameter(8, "Class", "icon");
        builder.AddComponentParameter(9, "StrokeWidth", 1.5);
        builder.CloseComponent();

        builder.AddMarkupContent(10, " ");

        builder.OpenElement(11, "span");
        builder.AddAttribute(12, "class", "label");
        builder.AddAttribute(13, CssScope);
        builder.AddContent(14, Data.File.Name);
        builder.CloseElement();

        builder.AddMarkupContent(15, " ");

        builder.OpenComponent<ActionList>(16);
        builder.AddComponentParameter(17, "Actions", (IEnumerable<ContextAction>)_actions);
        builder.AddComponentParameter(18, "Class", "action-container");
        builder.CloseComponent();

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        TabGroup.SelectedTabChanged += OnStateChanged;
        TabGroup.PreviewTabChanged += OnStateChanged;
        EditorService.ActiveTabChanged += OnActiveTabChanged;
        Data.Modified += OnFileModified;

        // The array is built once, but the Close lambda reads Data and TabGroup through this
        // component when clicked, so it acts on the current parameter values.
        _actions =
        [
            new()
            {
                Label = "Close",
                Icon = LucideIconBuilder.Create<X>(),
                OnClick = () => AppStateService.CloseTab(Data, TabGroup)
            }
        ];
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The module is imported only on the first render and reused afterwards.
            _jsModule = await JsRuntime.InvokeAsync<IJSObjectReference>("import", "./Components/Editor/EditorTab.razor.js");
        }
        
        if (_jsModule is null)
        {
            return;
        }
        
        // This check runs after every render of the selected tab, not only when the selection
        // changes, so a re-render caused by a modification event scrolls to it again.
        if (Data == TabGroup.SelectedTab)
        {
            await _jsModule.InvokeVoidAsync("scrollTo", _element);
        }
    }

    private void OnStateChanged(object? sender, EventArgs args)
    {
        InvokeAsync(StateHasChanged);
    }
    
    private void OnActiveTabChanged(object? sender, EventArgs args)
    {
        InvokeAsync(StateHasChanged);
    }
    
    private void OnFileModified(object? sender, EventArgs args)
    {
        InvokeAsync(StateHasChanged);
    }

    private void OnTabClicked()
    {
        // Selecting only tells the group; this tab re-renders through the SelectedTabChanged
        // subscription.
        TabGroup.Select(Data);
    }

    private void OnTabContext()
    {
        // Actions are fetched again on each right-click, so they reflect the tab's current state.
        var options = EditorTabContextActionProvider.GetActions(Data, TabGroup);
        ContextMenuService.Open(options, _element, MenuPosition.Below, false);
    }
    
    public ValueTask DisposeAsync()
    {
        // Every subscription made in OnInitialized is removed here; leaving one in place would
        // keep the services referencing this disposed component.
        TabGroup.SelectedTabChanged -= OnStateChanged;
        TabGroup.PreviewTabChanged -= OnStateChanged;
        EditorService.ActiveTabChanged -= OnActiveTabChanged;
        Data.Modified -= OnFileModified;

        // Without a module, disposal finishes synchronously once the event handlers are removed.
        if (_jsModule is not null)
        {
            return _jsModule.TryDisposeAsync();
        }
        
        return ValueTask.CompletedTask;
    }
}
