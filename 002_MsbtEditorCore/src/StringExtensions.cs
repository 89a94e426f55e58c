namespace MsbtEditor.Core;

/// <summary>
/// String helpers.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Upper-cases the first character.
    /// </summary>
    public static string Capitalize(this string value)
        => value.Length == 0 ? value : char.ToUpperInvariant(value[0]) + value[1..];
}
