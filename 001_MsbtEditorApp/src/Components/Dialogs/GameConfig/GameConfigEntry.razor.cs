/*
 * Shows one game config entry in a list, marks it as selected when it equals the service's current
 * entry, and builds context actions to update, view or edit, and delete it. Handlers for the
 * entry's MetadataChanged event and the service's CurrentConfigChanged event keep those actions
 * and the selection up to date. OnParametersSet moves the metadata handler when a different Entry
 * is passed in, and Dispose removes both handlers. Clicking the entry loads it as the game config
 * and closes the enclosing dialog only if loading succeeds.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using AeonSake.Blazor.Icons.Lucide;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Inputs;

namespace MsbtEditor.App.Components.Dialogs.GameConfig;

public partial class GameConfigEntry : ComponentBase, IDisposable
{
    [Parameter, EditorRequired]
    public IGameConfigEntry Entry { get; set; } = null!;

    [Inject] private IAppInfo AppInfo { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IAppStateService AppStateService { get; set; } = null!;
    [Inject] private IGameConfigStore GameConfigStore { get; set; } = null!;
    [Inject] private IGameConfigService GameConfigService { get; set; } = null!;

    [CascadingParameter] private IDialogReference? Dialog { get; set; }

    private IGameConfigEntry? _entry;
    private bool _selected;
    private bool _downloading;
    private List<ContextAction> _actions = new();

    protected override void OnParametersSet()
    {
        // Reference check: when the same entry comes back, nothing is rebuilt and the _downloading
        // flag keeps its value.
        if (Entry == _entry)
            return;

        // Unhook the previous entry so that its metadata events no longer rebuild this component's
        // actions.
        if (_entry is not null)
            _entry.MetadataChanged -= OnMetadataChanged;

        _entry = Entry;
        _entry.MetadataChanged += OnMetadataChanged;
        _selected = GameConfigService.CurrentEntry.Equals(_entry);
        _downloading = false;
        _actions = BuildActions(Entry);
    }

    protected override void OnInitialized()
    {
        GameConfigService.CurrentConfigChanged += OnGameConfigChanged;
    }

    private void OnMetadataChanged(object? sender, EventArgs args)
    {
        _actions = BuildActions(Entry);
        // InvokeAsync hands the re-render to the renderer's dispatcher, because the event may be
        // raised from another context.
        InvokeAsync(StateHasChanged);
    }

    private void OnGameConfigChanged(object? sender, EventArgs args)
    {
        _selected = GameConfigService.CurrentEntry.Equals(_entry);
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Each action captures the entry passed in here, and the list is rebuilt on metadata changes
    /// because UpdateAvailable and ReadOnly decide which actions appear.
    /// </summary>
    private List<ContextAction> BuildActions(IGameConfigEntry entry)
    {
        var actions = new List<ContextAction>();

        if (entry.UpdateAvailable)
        {
            actions.Add(new ContextAction
            {
                Label = "Update",
                Icon = LucideIconBuilder.Create<CloudSync>(),
                OnClick = async () =>
                {
                    // The catch handles any failure, so the flag is always cleared afterwards and
                    // the progress state cannot stay on.
                    _downloading = true;
                    await InvokeAsync(StateHasChanged);
                    try
                    {
                        await GameConfigStore.Update(entry);
                    }
                    catch (Exception ex)
                    {
                        await DialogService.ShowMessageDialog($"Failed to update game config: {ex.Message}", StatusType.Error);
                    }

                    _downloading = false;
                    await InvokeAsync(StateHasChanged);
                },
            });
        }

        actions.Add(new ContextAction
        {
            Label = entry.ReadOnly ? "View Config" : "Edit Config",
            Icon = entry.ReadOnly ? LucideIconBuilder.Create<Eye>() : LucideIconBuilder.Create<SquarePen>(),
            OnClick = () =>
            {
                // Closes the dialog and returns the editor-load task to the caller.
                Dialog?.Close();
                return AppStateService.LoadEditorData(entry);
            }
        });

        // Delete is offered only for entries with a non-empty Id.
        if (!string.IsNullOrEmpty(entry.Id))
        {
            actions.Add(new ContextAction
            {
                Label = "Delete Config",
                Icon = LucideIconBuilder.Create<Trash2>(),
                OnClick = async () =>
                {
                    if (await DialogService.ShowConfirmDialog($"Are you sure you want to delete the game config \"{entry.DisplayName}\"?", "Delete") == DialogButtons.Yes)
                        await GameConfigStore.Delete(entry);
                }
            });
        }

        return actions;
    }

    private async Task OnClicked()
    {
        if (_entry is null)
            return;

        // LoadGameConfig reports success as a bool; when it returns false, the dialog stays open.
        if (await AppStateService.LoadGameConfig(_entry))
            Dialog?.Close();
    }

    public void Dispose()
    {
        if (_entry is not null)
            _entry.MetadataChanged -= OnMetadataChanged;

        GameConfigService.CurrentConfigChanged -= OnGameConfigChanged;
    }
}
