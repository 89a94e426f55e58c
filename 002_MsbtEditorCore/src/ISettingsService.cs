namespace MsbtEditor.Core;

/// <summary>
/// Reads and writes the settings file by key.
/// </summary>
public interface ISettingsService
{
    /// <summary>
    /// The settings stored under the key.
    /// </summary>
    T Get<T>(string key) where T : class, new();

    /// <summary>
    /// Calls onChanged whenever the key's settings change, until the result is disposed.
    /// </summary>
    IDisposable Register(string key, Action onChanged);

    /// <summary>
    /// Changes the key's settings and stores them.
    /// </summary>
    void Update<T>(string key, Action<T> update) where T : class, new();
}
