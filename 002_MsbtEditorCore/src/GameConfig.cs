namespace MsbtEditor.Core;

/// <summary>
/// Per-game configuration that can name a parent through Inherits and be layered over it with
/// Merge.
/// </summary>
public sealed class GameConfig
{
    /// <summary>
    /// Gameplatform that this config applies to.
    /// </summary>
    public string Game { get; set; } = string.Empty;
    
    /// <summary>
    /// Description of the config.
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// A parent game config that this one inherits from.
    /// </summary>
    public string Inherits { get; set; } = string.Empty;
    
    /// <summary>
    /// The min editor version that this config applies to.
    /// </summary>
    public Version MinVersion { get; set; } = VersionExtensions.Min;
    
    /// <summary>
    /// List of config files that will be given to the program.
    /// </summary>
    public ConfigCollection Configs { get; set; } = [];

    /// <summary>
    /// Each config entry under every key is checked against the same config root.
    /// </summary>
    public void Validate(string configRoot)
    {
        foreach (var (key, configs) in Configs)
        {
            foreach (var config in configs)
                config.Validate(configRoot);
        }
    }
    
    /// <summary>
    /// Game and Description are overwritten only by non-empty values. Inherits is always taken from
    /// other, even when empty.
    /// </summary>
    public void Merge(GameConfig other)
    {
        if (!string.IsNullOrEmpty(other.Game))
            Game = other.Game;
        if (!string.IsNullOrEmpty(other.Description))
            Description = other.Description;
        Inherits = other.Inherits;
        Configs.Merge(other.Configs);
    }
}
