namespace MsbtEditor.Core;

/// <summary>
/// A service constructed at start-up.
/// </summary>
public interface IInitializationService
{
    /// <summary>
    /// Whether the service is ready.
    /// </summary>
    bool IsInitialized { get; }

    /// <summary>
    /// Raised once the service is ready.
    /// </summary>
    event EventHandler? Initialized;
}
