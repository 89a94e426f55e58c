namespace MsbtEditor.Core;

/// <summary>
/// Colour scheme of a button.
/// </summary>
public enum ColorVariant
{
    Primary
}
