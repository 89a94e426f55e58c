namespace MsbtEditor.Core;

/// <summary>
/// Debug features stay off unless Enabled is set to true.
/// </summary>
public sealed class DebugSettings
{
    /// <summary>
    /// Determines whether the debug settings are enabled.
    /// </summary>
    public bool Enabled { get; set; } = false;
}
