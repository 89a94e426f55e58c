/*
 * Describes a single-line text option for the options UI, rendered by TextFieldOptions by default,
 * with a length range, field size, validator and formatter.
 */
using MsbtEditor.Core.Components.Options;

namespace MsbtEditor.Core;

public class StringOptionsEntry : IOptionsEntry<string>
{
    public StringOptionsEntry()
    {
        // Assigned here because the default validator is an instance method. It reads MinLength
        // and MaxLength at call time, so values set later by an object initializer still apply.
        Validator = DefaultValidator;
    }

    /// <inheritdoc />
    public required string Title { get; init; }

    /// <inheritdoc />
    public string Description { get; init; } = string.Empty;
    
    /// <inheritdoc />
    public required Func<string> GetValue { get; init; }

    /// <inheritdoc />
    public required Action<string> SetValue { get; init; }
    
    /// <inheritdoc />
    public TypeWrapper<IOptionsComponent> Component { get; init; } = TypeWrapper<IOptionsComponent>
        .From<TextFieldOptions>();
    
    /// <inheritdoc cref="TextFieldOptions.MinLength"/>
    public int MinLength { get; init; } = 0;
    
    /// <inheritdoc cref="TextFieldOptions.MaxLength"/>
    public int MaxLength { get; init; } = int.MaxValue;

    /// <inheritdoc cref="TextFieldOptions.Size"/>
    public TextFieldSize Size { get; init; } = TextFieldSize.Medium;
    
    /// <inheritdoc cref="TextFieldOptions.Validator"/>
    public Func<string, bool>? Validator { get; init; }
    
    /// <inheritdoc cref="TextFieldOptions.Formatter"/>
    public Func<string, string> Formatter { get; init; } = DefaultFormatter;

    public static string DefaultFormatter(string value) => value;
    
    /// <summary>
    /// Both bounds are inclusive. With MinLength 2 and MaxLength 5, "ab" and "abcde" pass and "a"
    /// fails. A null value throws, and assigning Validator replaces this check entirely.
    /// </summary>
    private bool DefaultValidator(string value)
        => value.Length >= MinLength && value.Length <= MaxLength;
}
