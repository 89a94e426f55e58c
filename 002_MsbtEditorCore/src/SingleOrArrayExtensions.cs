namespace MsbtEditor.Core;

/// <summary>
/// Helpers for config lists.
/// </summary>
public static class SingleOrArrayExtensions
{
    /// <summary>
    /// The first config whose filter matches the file path, or a default config when none does.
    /// </summary>
    public static T FindMatch<T>(this SingleOrArray<T> configs, string filePath) where T : ConfigBase, new()
        => configs.FirstOrDefault(config => config.IsMatch(filePath)) ?? new T();
}
