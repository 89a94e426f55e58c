namespace MsbtEditor.Core;

/// <summary>
/// Buttons a dialog shows, in the order of their values; a single flag is also the button pressed.
/// </summary>
[Flags]
public enum DialogButtons
{
    None = 0,
    Yes = 1,
    No = 2,
    Ok = 4,
    Cancel = 8,
    Close = 16,
    OkCancel = Ok | Cancel,
    YesNo = Yes | No,
    YesNoCancel = Yes | No | Cancel
}
