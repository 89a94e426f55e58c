namespace MsbtEditor.Core;

/// <summary>
/// The configs of type T in the current game config.
/// </summary>
public interface IGameConfigProvider<T> : IDisposable where T : ConfigBase
{
    /// <summary>
    /// The configs of the current game config.
    /// </summary>
    SingleOrArray<T> CurrentValue { get; }

    /// <summary>
    /// Raised when another game config was loaded.
    /// </summary>
    event EventHandler? ConfigChanged;
}
