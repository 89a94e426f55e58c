namespace MsbtEditor.Core;

/// <summary>
/// Width of a text field in the settings.
/// </summary>
public enum TextFieldSize
{
    Small,
    Medium,
    Fill
}
