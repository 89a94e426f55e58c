/*
 * Plain data holders. MenuData describes a menu to show, with its element, its position and its
 * action groups. DialogModel names the dialog type to open, its parameters, whether closing is
 * blocked, and its close reference.
 */
using Microsoft.AspNetCore.Components;
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class MenuData
{
    public required ElementReference Reference { get; init; }
    public required MenuPosition Position { get; init; }
    public required bool UseReferenceForPosition { get; init; }
    public required ContextActionGroup[] Actions { get; init; }
}

public sealed class DialogModel
{
    public required Type Type { get; init; }
    public DialogParameters Parameters { get; init; } = new DialogParameters();
    public bool PreventClose { get; init; } = false;
    public required IDialogReference Reference { get; init; }
}
