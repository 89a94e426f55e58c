using System.Text.RegularExpressions;

namespace MsbtEditor.Core;

/// <summary>
/// A glob pattern for file paths: * matches within a folder name, ** across folders, ? one character.
/// The pattern matches the end of a path at a folder boundary, ignoring case, so "*.msbt" matches
/// every MSBT file and "Message/*.msbt" those directly in any Message folder.
/// </summary>
public sealed class FilePathFilter(string pattern)
{
    private readonly Regex _regex = new("(^|/)" + Regex.Escape(pattern.Replace('\\', '/'))
        .Replace(@"\*\*/", "(.*/)?").Replace(@"\*\*", ".*").Replace(@"\*", "[^/]*").Replace(@"\?", "[^/]") + "$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>
    /// Whether the path matches the pattern.
    /// </summary>
    public bool IsMatch(string path) => _regex.IsMatch(path.Replace('\\', '/'));

    /// <summary>
    /// Returns the pattern.
    /// </summary>
    public override string ToString() => pattern;
}
