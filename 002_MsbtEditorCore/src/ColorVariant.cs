namespace MsbtEditor.Core;

/// <summary>
/// Colour scheme of a button.
/// </summary>
public enum ColorVariant
{
    /// <summary>
    /// The main colour scheme.
    /// </summary>
    Primary
}
