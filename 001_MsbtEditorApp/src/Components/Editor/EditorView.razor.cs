/*
 * Renders the editor pane of one tab group. When the group has tabs, it shows a header with the
 * EditorTabList, an actions button once there are at least two tabs, the selected tab's file path,
 * and that tab's editor, created dynamically from its Editor type. During a drag, an overlay
 * offers five drop areas (none, left, right, up, down) that load the dragged file or move the
 * dragged tab, passing the chosen direction on. An empty group shows one drop area. The pane's
 * editor is focused after the first render, on click and when the service's active tab becomes
 * this group's selected tab. _dropdownClosing keeps a press that closes the actions menu from
 * reopening it.
 */
using AeonSake.Blazor.Icons.Lucide;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MsbtEditor.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MsbtEditor.App.Components.Editor;

public class EditorView : ComponentBase, IDisposable
{
    private const string CssScope = "b-clt8tydntb";

    [Parameter][EditorRequired] public IEditorTabGroup TabGroup { get; set; }

    [Inject] private IEditorTabGroupContextActionProvider EditorTabGroupContextActionProvider { get; set; }
    [Inject] private IContextMenuService ContextMenuService { get; set; }
    [Inject] private IFileDragDropService FileDragDropService { get; set; }
    [Inject] private IEditorService EditorService { get; set; }
    [Inject] private IAppStateService AppStateService { get; set; }
    [Inject] private IDialogService DialogService { get; set; }


    private ElementReference _tabListActions;
    /// <summary>
    /// Set by the menu's closing callback, then cleared either after 100 ms or by the next press on
    /// the actions button.
    /// </summary>
    private bool _dropdownClosing;

    /// <summary>
    /// Captured DynamicComponent whose Instance is the real editor, which is cast to
    /// IEditorComponent to focus it.
    /// </summary>
    private DynamicComponent _editor;


    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (TabGroup.Tabs.Count > 0)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            // A click anywhere in the pane makes this group active and focuses its editor.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTabGroupClicked));
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "header");
            builder.AddAttribute(6, CssScope);

            builder.OpenComponent<EditorTabList>(7);
            builder.AddComponentParameter(8, "TabGroup", TabGroup);
            builder.CloseComponent();

            // The actions button is only offered when the group holds at least two tabs.
            if (TabGroup.Tabs.Count > 1)
            {
                builder.OpenElement(9, "button");
                builder.AddAttribute(10, "class", "header-actions");
                // The menu opens on mousedown, and the handler checks _dropdownClosing first.
                builder.AddAttribute(11, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, OnTabListActionsClicked));
                builder.AddAttribute(12, CssScope);
                builder.AddElementReferenceCapture(13, value => _tabListActions = value);
                builder.OpenComponent<Ellipsis>(14);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();

            builder.AddMarkupContent(15, "\n        ");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "editor-wrapper");
            builder.AddAttribute(18, CssScope);

            if (FileDragDropService.IsDragging)
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "drop-overlay");
                builder.AddAttribute(21, CssScope);

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "drop-area full");
                builder.AddEventPreventDefaultAttribute(24, "ondrop", true);
                // SplitDirection.None targets the group itself, and the other four areas pass
                // their direction to the load or move call.
                builder.AddAttribute(25, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnTabDropped(SplitDirection.None)));
                builder.AddAttribute(26, CssScope);
                builder.CloseElement();

                builder.AddMarkupContent(27, "\n                    ");

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "drop-area left");
                builder.AddEventPreventDefaultAttribute(30, "ondrop", true);
                builder.AddAttribute(31, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnTabDropped(SplitDirection.Left)));
                builder.AddAttribute(32, CssScope);
                builder.CloseElement();

                builder.AddMarkupContent(33, "\n                    ");

                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "drop-area right");
                builder.AddEventPreventDefaultAttribute(36, "ondrop", true);
                builder.AddAttribute(37, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnTabDropped(SplitDirection.Right)));
                builder.AddAttribute(38, CssScope);
                builder.CloseElement();

                builder.AddMarkupContent(39, "\n                    ");

                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "drop-area up");
                builder.AddEventPreventDefaultAttribute(42, "ondrop", true);
                builder.AddAttribute(43, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnTabDropped(SplitDirection.Up)));
                builder.AddAttribute(44, CssScope);
                builder.CloseElement();

                builder.AddMarkupContent(45, "\n                    ");

                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "drop-area down");
                builder.AddEventPreventDefaultAttribute(48, "ondrop", true);
                builder.AddAttribute(49, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnTabDropped(SplitDirection.Down)));
                builder.AddAttribute(50, CssScope);
                builder.CloseElement();

                builder.AddMarkupContent(51, "\n                    <div class=\"drop-preview\" " + CssScope + "></div>");

                builder.CloseElement();
            }

            builder.OpenComponent<EditorFilePath>(52);
            // File is null when no tab is selected, because of the null-conditional access.
            builder.AddComponentParameter(53, "File", TabGroup.SelectedTab?.File);
            builder.CloseComponent();

            if (TabGroup.SelectedTab != null)
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "editor-content");
                builder.AddAttribute(56, CssScope);

                builder.OpenComponent<DynamicComponent>(57);
                // The selected tab's Editor value is cast to a Type, and DynamicComponent creates
                // that component with the tab as its EditorData parameter.
                builder.AddComponentParameter(58, "Type", (Type)TabGroup.SelectedTab.Editor);
                builder.AddComponentParameter(59, "Parameters",
                    new Dictionary<string, object> { { "EditorData", TabGroup.SelectedTab } });
                // The capture only happens while a tab is selected, and focusing relies on it.
                builder.AddComponentReferenceCapture(60, value => _editor = (DynamicComponent)value);
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            // The early return keeps the empty-state markup below from being added to a pane that
            // has tabs.
            return;
        }

        // Empty group: while a drag is in progress, one drop area takes the file or tab with
        // SplitDirection.None.
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "empty");
        builder.AddAttribute(63, CssScope);

        if (FileDragDropService.IsDragging)
        {
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "drop-area");
            builder.AddEventPreventDefaultAttribute(66, "ondrop", true);
            builder.AddAttribute(67, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnTabDropped(SplitDirection.None)));
            builder.AddAttribute(68, CssScope);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        TabGroup.SelectedTabChanged += OnStateChanged;
        EditorService.ActiveTabChanged += OnActiveTabChanged;

        FileDragDropService.DragStarted += OnStateChanged;
        FileDragDropService.DragCompleted += OnStateChanged;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // _editor is captured during the render, so after the first render it can already be
        // focused.
        if (firstRender)
        {
            FocusActiveEditor();
        }
    }

    /// <summary>
    /// Does nothing when no editor was captured or its instance is not an IEditorComponent.
    /// </summary>
    private void FocusActiveEditor() =>
        (_editor?.Instance as IEditorComponent)?.Focus();

    private void OnStateChanged(object sender, EventArgs args) => InvokeAsync(StateHasChanged);

    private async void OnActiveTabChanged(object sender, EventArgs args)
    {
        try
        {
            // The re-render is awaited first, so the newly selected editor is rendered and
            // captured before the focus call.
            await InvokeAsync(StateHasChanged);

            // Only the group whose selected tab is the active one takes focus, so other panes do
            // not steal it.
            if (EditorService.ActiveTabGroup == TabGroup && EditorService.ActiveTab == TabGroup.SelectedTab)
                FocusActiveEditor();
        }
        catch { }
    }

    private void OnTabGroupClicked()
    {
        EditorService.SetActiveTabGroup(TabGroup);
        FocusActiveEditor();
    }

    private async void OnTabDropped(SplitDirection direction)
    {
        try
        {
            if (!FileDragDropService.IsDragging)
                return;

            var file = FileDragDropService.File;
            var tab = FileDragDropService.EditorData;
            var fromGroup = FileDragDropService.TabGroup;

            // A dragged file wins over a dragged tab, and a tab move needs both the tab and its
            // source group.
            if (file != null)
            {
                await AppStateService.LoadEditorData(file, TabGroup, direction);
            }
            else if (tab != null && fromGroup != null)
            {
                await EditorService.MoveTab(tab, fromGroup, TabGroup, direction);
            }

            FileDragDropService.Clear();
        }
        catch (Exception ex)
        {
            // The drag state is cleared on failure too, so the overlays go away before the error
            // dialog appears.
            FileDragDropService.Clear();
            await DialogService.ShowMessageDialog($"Failed to drop tab: {ex.Message}", StatusType.Error);
        }
    }

    private void OnTabListActionsClicked()
    {
        // A set flag means the menu's closing callback ran within the last 100 ms. This press is
        // then only used to clear the flag, and the menu is not reopened.
        if (_dropdownClosing)
        {
            _dropdownClosing = false;
            return;
        }

        // The actions are fetched fresh for each opening, so they match the group's current state.
        var actions = EditorTabGroupContextActionProvider.GetActions(TabGroup);

        // The menu opens at the button's left-top corner, and OnTabListActionsClosing is passed as
        // its closing callback.
        ContextMenuService.Open(actions, _tabListActions,
            MenuPosition.ExactLeftTop, OnTabListActionsClosing, true);
    }

    private void OnTabListActionsClosing()
    {
        _dropdownClosing = true;
        // The flag clears itself after 100 ms, so a later press opens the menu normally.
        Task.Delay(100).ContinueWith(_ => _dropdownClosing = false);
    }

    /// <summary>
    /// Removes the handlers added in OnInitialized, so the group and services no longer call into
    /// this component.
    /// </summary>
    public void Dispose()
    {
        TabGroup.SelectedTabChanged -= OnStateChanged;
        EditorService.ActiveTabChanged -= OnActiveTabChanged;

        FileDragDropService.DragStarted -= OnStateChanged;
        FileDragDropService.DragCompleted -= OnStateChanged;
    }
}
