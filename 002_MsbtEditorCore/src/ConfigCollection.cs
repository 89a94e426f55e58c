namespace MsbtEditor.Core;

/// <summary>
/// The config sections of a game config by key; a key holds one config or several with different
/// filters.
/// </summary>
public sealed class ConfigCollection : CaseInsensitiveDictionary<SingleOrArray<ConfigBase>>
{
    /// <summary>
    /// The configs of type T under the key; empty when the key is missing.
    /// </summary>
    public SingleOrArray<T> Get<T>(string key) where T : ConfigBase
        => TryGetValue(key, out var configs) ? new SingleOrArray<T>(configs.OfType<T>()) : [];

    /// <summary>
    /// Layers another collection over this one: a config with the same type and filter is merged,
    /// any other is added.
    /// </summary>
    public void Merge(ConfigCollection other)
    {
        foreach (var (key, configs) in other)
        {
            if (!TryGetValue(key, out var existing))
            {
                this[key] = configs;
                continue;
            }

            foreach (var config in configs)
            {
                var match = existing.FirstOrDefault(c => c.GetType() == config.GetType() &&
                                                         string.Join('|', c.Filter) == string.Join('|', config.Filter));
                if (match is null)
                    existing.Add(config);
                else
                    match.Merge(config);
            }
        }
    }
}
