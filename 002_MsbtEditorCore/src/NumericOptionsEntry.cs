/*
 * Describes a numeric option for the options UI, rendered by NumericFieldOptions by default. The
 * bounds default to the full range of T, for example 0 to 255 for byte, so no limit applies unless
 * one is set.
 */
using System.Numerics;
using MsbtEditor.Core.Components.Options;

namespace MsbtEditor.Core;

public class NumericOptionsEntry<T> : IOptionsEntry<T> where T : struct, INumber<T>, IMinMaxValue<T>
{
    /// <inheritdoc />
    public required string Title { get; init; }

    /// <inheritdoc />
    public string? Description { get; init; }

    /// <inheritdoc />
    public required Func<T> GetValue { get; init; }

    /// <inheritdoc />
    public required Action<T> SetValue { get; init; }
    
    /// <inheritdoc />
    public TypeWrapper<IOptionsComponent> Component { get; init; } = TypeWrapper<IOptionsComponent>
        .From<NumericFieldOptions<T>>();

    /// <inheritdoc cref="NumericFieldOptions{T}.MinValue"/>
    public T MinValue { get; init; } = T.MinValue;
    
    /// <inheritdoc cref="NumericFieldOptions{T}.MaxValue"/>
    public T MaxValue { get; init; } = T.MaxValue;
    
    /// <inheritdoc cref="NumericFieldOptions{T}.Size"/>
    public virtual TextFieldSize Size { get; init; } = TextFieldSize.Medium;

    /// <inheritdoc cref="NumericFieldOptions{T}.Validator"/>
    public Func<T, bool>? Validator { get; init; }

    /// <inheritdoc cref="NumericFieldOptions{T}.Formatter"/>
    public Func<T, string> Formatter { get; init; } = DefaultFormatter;
    
    /// <summary>
    /// Plain ToString formats with the current culture, so 1.5 may print as "1,5" in some locales.
    /// A null result becomes an empty string.
    /// </summary>
    public static string DefaultFormatter(T value)
        => value.ToString() ?? string.Empty;
}
