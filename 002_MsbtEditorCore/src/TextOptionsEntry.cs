/*
 * Multi-line variant of the string option, allowing 1 to int.MaxValue lines by default.
 */
using MsbtEditor.Core.Components.Options;

namespace MsbtEditor.Core;

public class TextOptionsEntry : StringOptionsEntry
{
    /// <inheritdoc cref="TextFieldOptions.MinLines"/>
    public int MinLines { get; init; } = 1;
    
    /// <inheritdoc cref="TextFieldOptions.MaxLines"/>
    public int MaxLines { get; init; } = int.MaxValue;

    /// <inheritdoc />
    public TextOptionsEntry()
    {
        // This runs before any object initializer, so callers can still choose another Size.
        Size = TextFieldSize.Fill;
    }
}
