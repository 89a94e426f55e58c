/*
 * Shows a medium dialog with a select list holding one GameConfigEntry per entry of the game
 * config store, followed by a button that opens the download dialog. The component subscribes to
 * the store's EntriesChanged in OnInitialized and unsubscribes in Dispose, so a download or
 * deletion redraws the list while the dialog is open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Dialogs.Base;
using MsbtEditor.Core.Components.Inputs;

namespace MsbtEditor.App.Components.Dialogs.GameConfig;

/// <summary>
/// Lists the installed game configs to choose, edit, update or delete, and opens the download
/// dialog.
/// </summary>
public class GameConfigSelectDialog : DialogBase, IDisposable
{
    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private IGameConfigStore Store { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DialogContainer>(0);
        builder.AddComponentParameter(1, "Size", DialogSize.Medium);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<SelectList>(3);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(list =>
            {
                foreach (var entry in Store.Entries)
                {
                    list.OpenComponent<GameConfigEntry>(5);
                    // Keying each row by its entry lets the renderer keep a row's component with
                    // its entry when entries are added or removed, rather than matching rows by
                    // position.
                    list.SetKey(entry);
                    list.AddComponentParameter(6, "Entry", entry);
                    list.CloseComponent();
                }
            }));
            content.CloseComponent();

            content.OpenComponent<Button>(7);
            content.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create(this, () => DialogService.ShowDialog<GameConfigDownloadDialog>(false)));
            content.AddAttribute(9, "ChildContent", (RenderFragment)(label => label.AddContent(10, "Download Game Configs...")));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        Store.EntriesChanged += OnEntriesChanged;
    }

    private void OnEntriesChanged(object? sender, EventArgs args)
    {
        // The store can raise the event from a continuation of an awaited download, so the
        // re-render is dispatched through InvokeAsync onto the component's renderer.
        InvokeAsync(StateHasChanged);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Store.EntriesChanged -= OnEntriesChanged;
    }
}
