/*
 * Describes an option picked from a given set of values, rendered by DropdownOptions by default.
 * Formatter turns each value into its display text; by default it uses ToString and maps a null
 * result to an empty string.
 */
using MsbtEditor.Core.Components.Options;

namespace MsbtEditor.Core;

public class ValueListOptionsEntry<T> : IOptionsEntry<T>
{
    public required string Title { get; init; }
    
    public string Description { get; init; } = string.Empty;

    public required Func<T> GetValue { get; init; }

    public required Action<T> SetValue { get; init; }

    public required IEnumerable<T> Values { get; init; }

    public TypeWrapper<IOptionsComponent> Component { get; init; } = TypeWrapper<IOptionsComponent>.From<DropdownOptions<T>>();

    public Func<T, string> Formatter { get; init; } = DefaultFormatter;

    public static string DefaultFormatter(T value)
        => value.ToString() ?? string.Empty;
}
