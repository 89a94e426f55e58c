namespace MsbtEditor.Core;

/// <summary>
/// The settings of type T.
/// </summary>
public interface ISettingsProvider<T> : IDisposable where T : class, new()
{
    /// <summary>
    /// The current settings.
    /// </summary>
    T CurrentValue { get; }

    /// <summary>
    /// Raised when the settings changed.
    /// </summary>
    event EventHandler? SettingsChanged;

    /// <summary>
    /// Changes the settings and stores them.
    /// </summary>
    void Update(Action<T> updateAction);
}
