namespace MsbtEditor.Core;

/// <summary>
/// Width of a dialog.
/// </summary>
public enum DialogSize
{
    /// <summary>
    /// A narrow dialog.
    /// </summary>
    Small,
    /// <summary>
    /// A dialog of medium width.
    /// </summary>
    Medium,
    /// <summary>
    /// A wide dialog.
    /// </summary>
    Large
}
