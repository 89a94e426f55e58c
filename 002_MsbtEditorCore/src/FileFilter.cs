/*
 * Pairs a filter name with the file extensions it covers; both are set only at construction.
 */
namespace MsbtEditor.Core;

public sealed class FileFilter(string name, params string[] extensions)
{
    public string Name { get; } = name;

    public string[] Extensions { get; } = extensions;
}
