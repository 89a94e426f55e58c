namespace MsbtEditor.Core;

/// <summary>
/// Width of a text field in the settings.
/// </summary>
public enum TextFieldSize
{
    /// <summary>
    /// A narrow field.
    /// </summary>
    Small,
    /// <summary>
    /// A field of medium width.
    /// </summary>
    Medium,
    /// <summary>
    /// A field filling the row.
    /// </summary>
    Fill
}
