namespace MsbtEditor.App;

/// <summary>
/// Update options kept in settings.
/// </summary>
internal sealed class UpdateSettings
{
    /// <summary>
    /// Whether to look for a new version at start-up.
    /// </summary>
    public bool CheckOnStart { get; set; } = true;
}
