namespace MsbtEditor.Core;

/// <summary>
/// Base of every config section of a game config. Files pick the first config whose filter matches
/// their path.
/// </summary>
public abstract class ConfigBase
{
    /// <summary>
    /// Path patterns of the files this config applies to; empty applies to every file.
    /// </summary>
    public SingleOrArray<FilePathFilter> Filter { get; set; } = [];

    /// <summary>
    /// Whether the config applies to the file path.
    /// </summary>
    public bool IsMatch(string filePath) => Filter.Count == 0 || Filter.Any(filter => filter.IsMatch(filePath));

    /// <summary>
    /// Checks the config and builds derived data; configRoot is the folder of the config file.
    /// </summary>
    public virtual void Validate(string configRoot)
    {
    }

    /// <summary>
    /// Takes over the data of another config of the same type and filter.
    /// </summary>
    public virtual void Merge(ConfigBase other)
    {
    }
}
