/*
 * Implements the system interop calls with Electron's dialog and shell APIs. The three dialog
 * methods use the window from the injected handle as parent and return null when nothing was
 * chosen, and the shell methods forward their argument unchanged.
 */
using ElectronNET.API;
using ElectronNET.API.Entities;
using MsbtEditor.Core;
using FileFilter = MsbtEditor.Core.FileFilter;

namespace MsbtEditor.App;

/// <summary>
/// Native dialogs and shell calls through Electron, parented to the window of the circuit.
/// </summary>
internal sealed class ElectronInteropService : ISystemInteropService
{
    private readonly ElectronWindowHandle _windowHandle;

    public ElectronInteropService(ElectronWindowHandle windowHandle)
    {
        _windowHandle = windowHandle;
    }

    /// <inheritdoc />
    public async Task<string[]?> ShowOpenFileDialog(bool multiSelect = true, params FileFilter[] filters)
    {
        // Each core file filter is copied into Electron's own filter type, which has the same name
        // as the core type aliased above.
        var paths = await Electron.Dialog.ShowOpenDialogAsync(_windowHandle.Window, new OpenDialogOptions
        {
            Properties = multiSelect ? [OpenDialogProperty.openFile, OpenDialogProperty.multiSelections] : [OpenDialogProperty.openFile],
            Filters = filters.Select(f => new ElectronNET.API.Entities.FileFilter { Name = f.Name, Extensions = f.Extensions }).ToArray()
        });
        // An empty path list, as when the dialog is closed without a choice, reaches callers as
        // null.
        return paths.Length > 0 ? paths : null;
    }

    /// <inheritdoc />
    public async Task<string?> ShowSaveFileDialog(string fileName)
    {
        var path = await Electron.Dialog.ShowSaveDialogAsync(_windowHandle.Window, new SaveDialogOptions { DefaultPath = fileName });
        return string.IsNullOrEmpty(path) ? null : path;
    }

    /// <inheritdoc />
    public async Task<string?> ShowOpenFolderDialog()
    {
        var paths = await Electron.Dialog.ShowOpenDialogAsync(_windowHandle.Window, new OpenDialogOptions
        {
            Properties = [OpenDialogProperty.openDirectory]
        });
        // FirstOrDefault gives null when no folder was chosen.
        return paths.FirstOrDefault();
    }

    /// <inheritdoc />
    public Task ShowInFileExplorer(string file) => Electron.Shell.ShowItemInFolderAsync(file);

    /// <inheritdoc />
    public Task OpenFileExplorerPath(string path) => Electron.Shell.OpenPathAsync(path);

    /// <inheritdoc />
    public Task OpenExternalUrl(string url) => Electron.Shell.OpenExternalAsync(url);
}
