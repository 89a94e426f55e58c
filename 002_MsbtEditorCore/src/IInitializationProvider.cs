namespace MsbtEditor.Core;

/// <summary>
/// Tells when the application finished starting.
/// </summary>
public interface IInitializationProvider
{
    /// <summary>
    /// Whether start-up finished.
    /// </summary>
    bool AppIsInitialized { get; }

    /// <summary>
    /// Raised once start-up finished.
    /// </summary>
    event EventHandler? AppInitialized;
}
