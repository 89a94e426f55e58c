using Microsoft.AspNetCore.Components;
using MsbtEditor.Core.Components.Dialogs;

namespace MsbtEditor.Core;

/// <summary>
/// Shows dialog components above the app, plus the native dialogs.
/// </summary>
public interface IDialogService : ISystemInteropService
{
    /// <summary>
    /// Shows a dialog and completes when it closed.
    /// </summary>
    Task ShowDialog<TComponent>(DialogParameters? parameters, bool preventClose = false) where TComponent : IComponent;

    /// <summary>
    /// Shows a dialog and completes with its result.
    /// </summary>
    Task<TResult> ShowDialog<TComponent, TResult>(DialogParameters? parameters, bool preventClose = false)
        where TComponent : IComponent;

    /// <summary>
    /// Shows a dialog and returns its handle at once.
    /// </summary>
    IDialogReference ShowDialogAsync<TComponent>(DialogParameters? parameters, bool preventClose = false)
        where TComponent : IComponent;

    /// <summary>
    /// Shows a dialog that returns a result and returns its handle at once.
    /// </summary>
    IDialogReference<TResult> ShowDialogAsync<TComponent, TResult>(DialogParameters? parameters, bool preventClose = false)
        where TComponent : IComponent;

    /// <summary>
    /// Closes a dialog shown by this service.
    /// </summary>
    void Close(IDialogReference dialog);
}

/// <summary>
/// Short forms of the dialog calls and the message, confirm and text-input dialogs.
/// </summary>
public static class IDialogServiceExtensions
{
    /// <summary>
    /// Shows a dialog without parameters.
    /// </summary>
    public static Task ShowDialog<TComponent>(this IDialogService service, bool preventClose)
        where TComponent : IComponent
        => service.ShowDialog<TComponent>(null, preventClose);

    /// <summary>
    /// Shows a dialog without parameters and returns its handle at once.
    /// </summary>
    public static IDialogReference ShowDialogAsync<TComponent>(this IDialogService service, bool preventClose)
        where TComponent : IComponent
        => service.ShowDialogAsync<TComponent>(null, preventClose);

    /// <summary>
    /// Shows a message with a status icon and an Ok button.
    /// </summary>
    public static Task<DialogButtons> ShowMessageDialog(this IDialogService service, string message, StatusType type,
        bool preventClose = false)
        => service.ShowMessageDialog(message, type, DialogButtons.Ok, preventClose);

    /// <summary>
    /// Shows a message with a status icon and returns the button pressed.
    /// </summary>
    public static Task<DialogButtons> ShowMessageDialog(this IDialogService service, string message, StatusType type,
        DialogButtons buttons, bool preventClose = false)
        => ShowMessage(service, message, type, ToButtons(buttons), preventClose);

    /// <summary>
    /// Shows a message and returns the button pressed.
    /// </summary>
    public static Task<DialogButtons> ShowMessageDialog(this IDialogService service, string message,
        DialogButtons buttons, bool preventClose = false)
        => ShowMessage(service, message, null, ToButtons(buttons), preventClose);

    /// <summary>
    /// Asks to confirm an action: Yes under the given label, or Cancel.
    /// </summary>
    public static Task<DialogButtons> ShowConfirmDialog(this IDialogService service, string message, string confirmLabel)
        => ShowMessage(service, message, StatusType.Warning,
            [new DialogButtonData(confirmLabel, DialogButtons.Yes), DialogButtons.Cancel], false);

    /// <summary>
    /// Asks for a line of text; null when cancelled.
    /// </summary>
    public static Task<string?> ShowTextInputDialog(this IDialogService service, string message, string? initialValue)
        => service.ShowDialog<TextInputDialog, string?>(new DialogParameters
        {
            { nameof(TextInputDialog.Message), message },
            { nameof(TextInputDialog.Value), initialValue ?? string.Empty }
        });

    private static Task<DialogButtons> ShowMessage(IDialogService service, string message, StatusType? type,
        DialogButtonData[] buttons, bool preventClose)
    {
        var parameters = new DialogParameters
        {
            { nameof(MessageDialog.Message), message },
            { nameof(MessageDialog.Buttons), buttons }
        };
        if (type.HasValue)
            parameters.Add(nameof(MessageDialog.Status), type.Value);
        return service.ShowDialog<MessageDialog, DialogButtons>(parameters, preventClose);
    }

    // One button per flag, in declaration order.
    private static DialogButtonData[] ToButtons(DialogButtons buttons)
        => buttons.GetButtons().Select(b => new DialogButtonData(b)).ToArray();
}
