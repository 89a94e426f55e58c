using System.Numerics;

namespace MsbtEditor.Core;

/// <summary>
/// Buttons a dialog shows, in the order of their values; a single flag is also the button pressed.
/// </summary>
[Flags]
public enum DialogButtons
{
    /// <summary>
    /// No button.
    /// </summary>
    None = 0,
    /// <summary>
    /// A "Yes" button.
    /// </summary>
    Yes = 1,
    /// <summary>
    /// A "No" button.
    /// </summary>
    No = 2,
    /// <summary>
    /// An "Ok" button.
    /// </summary>
    Ok = 4,
    /// <summary>
    /// A "Cancel" button.
    /// </summary>
    Cancel = 8,
    /// <summary>
    /// A "Close" button.
    /// </summary>
    Close = 16,
    /// <summary>
    /// "Ok" and "Cancel".
    /// </summary>
    OkCancel = Ok | Cancel,
    /// <summary>
    /// "Yes" and "No".
    /// </summary>
    YesNo = Yes | No,
    /// <summary>
    /// "Yes", "No" and "Cancel".
    /// </summary>
    YesNoCancel = Yes | No | Cancel
}

/// <summary>
/// Helpers for dialog buttons.
/// </summary>
internal static class DialogButtonsExtensions
{
    /// <summary>
    /// The single buttons set in the value, in declaration order.
    /// </summary>
    public static IEnumerable<DialogButtons> GetButtons(this DialogButtons buttons)
        => Enum.GetValues<DialogButtons>().Where(b => BitOperations.IsPow2((int)b) && buttons.HasFlag(b));
}
