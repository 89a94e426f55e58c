namespace MsbtEditor.Core;

/// <summary>
/// Width of a dialog.
/// </summary>
public enum DialogSize
{
    Small,
    Medium,
    Large
}
