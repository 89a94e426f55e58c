/*
 * Native pickers, explorer and browser calls are forwarded to an inner ISystemInteropService. Any
 * exception is logged and shown to the user as an error message dialog, and the pickers then
 * return null. Application dialogs are DialogModel entries in a dialog store. The ShowDialog
 * variants add the entry, await the close or result on its reference, and then remove it. The
 * ShowDialogAsync variants add the entry and hand back the reference. Close removes an entry by
 * matching its reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using MsbtEditor.Core;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MsbtEditor.App;

/// <summary>
/// Application dialog service and system interop provider.
/// </summary>
[SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Conflicts with windows naming for this service.")]
internal sealed class DialogService : IDialogService, ISystemInteropService
{
    /// <summary>
    /// This backend does the native work. Every call into it sits inside a try block, so a failure
    /// reaches the caller as an error dialog rather than an exception.
    /// </summary>
    private readonly ISystemInteropService _systemInteropService;
    /// <summary>
    /// Holds the DialogModel entries of the dialogs currently shown.
    /// </summary>
    private readonly IDialogStore _dialogStore;
    private readonly ILogger<DialogService> _logger;

    /// <summary>
    /// Initializes an instance of the <see cref="DialogService"/> class.
    /// </summary>
    /// <param name="systemInteropService">Service to interop with the system.</param>
    /// <param name="dialogStore">Data store to store dialogs.</param>
    /// <param name="logger">The logger to use for logging.</param>
    public DialogService(ISystemInteropService systemInteropService, IDialogStore dialogStore, ILogger<DialogService> logger)
    {
        _systemInteropService = systemInteropService;
        _dialogStore = dialogStore;
        _logger = logger;
    }

    /// <inheritdoc/>
    public async Task<string[]?> ShowOpenFileDialog(bool multiSelect, params FileFilter[] filters)
    {
        try
        {
            // The inner service's result is returned unchanged. Only an exception turns into null
            // here.
            return await _systemInteropService.ShowOpenFileDialog(multiSelect, filters);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to open file dialog.");

            // The error dialog is awaited before null is returned, so callers need no exception
            // handling of their own.
            await this.ShowMessageDialog("Error trying to show native file dialog. Please report this to the developer.",
                                         StatusType.Error, true);

            return null;
        }
    }

    /// <inheritdoc/>
    public async Task<string?> ShowSaveFileDialog(string fileName)
    {
        try
        {
            return await _systemInteropService.ShowSaveFileDialog(fileName);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to open save dialog.");

            await this.ShowMessageDialog("Error trying to show native save dialog. Please report this to the developer.",
                                         StatusType.Error, true);

            return null;
        }
    }

    /// <inheritdoc/>
    public async Task<string?> ShowOpenFolderDialog()
    {
        try
        {
            return await _systemInteropService.ShowOpenFolderDialog();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to open folder dialog.");

            await this.ShowMessageDialog("Error trying to show native folder dialog. Please report this to the developer.",
                                         StatusType.Error, true);

            return null;
        }
    }

    /// <inheritdoc/>
    public async Task ShowInFileExplorer(string file)
    {
        try
        {
            // The path is resolved against the current working directory first, e.g. "a.msbt" with
            // working directory C:\x becomes C:\x\a.msbt. That call is inside the try, so an
            // invalid path also ends in the error dialog.
            await _systemInteropService.ShowInFileExplorer(Path.GetFullPath(file));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to show file in file explorer at {FilePath}.", file);

            await this.ShowMessageDialog("Error trying to show file explorer. Please report this to the developer.",
                                         StatusType.Error, true);
        }
    }

    /// <inheritdoc/>
    public async Task OpenFileExplorerPath(string path)
    {
        try
        {
            // Resolved to a full path for the same reason as in ShowInFileExplorer, and an invalid
            // path is caught the same way.
            await _systemInteropService.OpenFileExplorerPath(Path.GetFullPath(path));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to open file explorer path at {FilePath}.", path);

            await this.ShowMessageDialog("Error trying to show file explorer. Please report this to the developer.",
                                         StatusType.Error, true);
        }
    }

    /// <inheritdoc/>
    public async Task OpenExternalUrl(string url)
    {
        try
        {
            await _systemInteropService.OpenExternalUrl(url);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to open {Url} in system browser.", url);

            // The failing URL is quoted in the message so the user can see which link did not
            // open.
            await this.ShowMessageDialog($"Failed to open \"{url}\" in system browser. Please report this to the developer.",
                                         StatusType.Error, true);
        }
    }

    /// <inheritdoc/>
    public async Task ShowDialog<TComponent>(DialogParameters? parameters, bool preventClose) where TComponent : IComponent
    {
        // The model's Reference points at this handle, and the await below completes when the
        // handle is closed.
        DialogReference dialogHandle = new();

        // A null parameter set is replaced with an empty one, so every model carries parameters.
        DialogModel model = new()
        {
            Type = typeof(TComponent),
            Parameters = parameters ?? new DialogParameters(),
            PreventClose = preventClose,
            Reference = dialogHandle
        };

        _dialogStore.Add(model);

        await dialogHandle.WaitForClose();

        // The entry is removed only after the wait, so it stays in the store for as long as the
        // dialog is open.
        _dialogStore.Remove(model);
    }

    /// <inheritdoc/>
    public async Task<TResult> ShowDialog<TComponent, TResult>(DialogParameters? parameters, bool preventClose)
        where TComponent : IComponent
    {
        // This handle is typed so the dialog can hand back a TResult instead of only signalling
        // that it closed.
        DialogReference<TResult> dialogHandle = new();

        DialogModel model = new()
        {
            Type = typeof(TComponent),
            Parameters = parameters ?? new DialogParameters(),
            PreventClose = preventClose,
            Reference = dialogHandle
        };

        _dialogStore.Add(model);

        // Suspends until a result is delivered through the handle. The entry is then removed and
        // that value is returned.
        TResult result = await dialogHandle.WaitForResult();

        _dialogStore.Remove(model);

        return result;
    }

    /// <inheritdoc/>
    public IDialogReference ShowDialogAsync<TComponent>(DialogParameters? parameters, bool preventClose)
        where TComponent : IComponent
    {
        DialogReference dialogHandle = new();

        DialogModel model = new()
        {
            Type = typeof(TComponent),
            Parameters = parameters ?? new DialogParameters(),
            PreventClose = preventClose,
            Reference = dialogHandle
        };

        _dialogStore.Add(model);

        // Returns without waiting. Nothing in this method removes the entry;
        // Close(IDialogReference) does.
        return dialogHandle;
    }

    /// <inheritdoc/>
    public IDialogReference<TResult> ShowDialogAsync<TComponent, TResult>(DialogParameters? parameters, bool preventClose)
        where TComponent : IComponent
    {
        DialogReference<TResult> dialogHandle = new();

        DialogModel model = new()
        {
            Type = typeof(TComponent),
            Parameters = parameters ?? new DialogParameters(),
            PreventClose = preventClose,
            Reference = dialogHandle
        };

        _dialogStore.Add(model);

        // Same as the untyped variant. The caller awaits the result on the returned handle, and
        // Close removes the entry.
        return dialogHandle;
    }

    /// <inheritdoc/>
    public void Close(IDialogReference dialog)
    {
        // Entries are matched by reference identity, so only the exact handle returned when the
        // dialog was shown finds its entry. An unknown handle changes nothing.
        foreach (DialogModel model in _dialogStore)
        {
            if (ReferenceEquals(model.Reference, dialog))
            {
                dialog.Close();
                _dialogStore.Remove(model);
                // Leaves the loop right after removing, so iteration does not continue over a
                // store that was just changed.
                return;
            }
        }
    }
}
