/*
 * Fetches the list of remote game configs when the dialog opens, sorts it by display name, and
 * downloads single entries when clicked. Each entry's id sits in one of two sets: the downloading
 * set while its download runs, then the downloaded set once it succeeds. If the fetch fails, an
 * error message is shown and the dialog closes.
 */
using Microsoft.AspNetCore.Components;
using AeonSake.Blazor.Icons.Lucide;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Inputs;
using MsbtEditor.Core.Components.Dialogs.Base;

namespace MsbtEditor.App.Components.Dialogs.GameConfig;

public partial class GameConfigDownloadDialog : DialogBase, IDisposable
{
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IGameConfigStore GameConfigStore { get; set; } = null!;

    /// <summary>
    /// Set by Dispose and checked after awaits, so no error dialog is shown for a dialog that has
    /// already gone away.
    /// </summary>
    private bool _disposed;
    private IRemoteGameConfigEntry[] _entries = [];
    private bool _loading = true;
    private readonly HashSet<string> _downloading = new();
    private readonly HashSet<string> _downloaded = new();

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var entries = await GameConfigStore.FetchRemote();
            _entries = entries.OrderBy(e => e.DisplayName).ToArray();
            _loading = false;
        }
        catch (Exception ex)
        {
            if (!_disposed)
            {
                await DialogService.ShowMessageDialog($"Failed to fetch remote game configs: {ex.Message}", StatusType.Error);
                Close();
            }

            return;
        }
    }

    private async Task OnDownloadClicked(IRemoteGameConfigEntry entry)
    {
        // HashSet.Add returns false for an id that is already present, so a second click during a
        // running download, or any click on a finished one, does nothing.
        if (_downloaded.Contains(entry.Id) || !_downloading.Add(entry.Id))
            return;

        await InvokeAsync(StateHasChanged);

        try
        {
            await GameConfigStore.Download(entry);
            _downloaded.Add(entry.Id);
        }
        catch (Exception ex)
        {
            if (_disposed)
                return;

            await DialogService.ShowMessageDialog($"Failed to download remote game config: {ex.Message}", StatusType.Error);
        }

        // On success the id is now in the downloaded set, which keeps the entry from being
        // downloaded again.
        _downloading.Remove(entry.Id);

        await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        _disposed = true;
    }
}
