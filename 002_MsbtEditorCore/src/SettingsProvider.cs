/*
 * Keeps a live copy of one settings section. It reads the value under its key at construction,
 * registers with the settings service to re-read and raise SettingsChanged on each change, and
 * forwards Update calls to the service. Dispose ends the registration.
 */
namespace MsbtEditor.Core;

internal sealed class SettingsProvider<T> : ISettingsProvider<T> where T : class, new()
{
    private readonly ISettingsService _settingsService;
    private readonly string _key;
    private readonly IDisposable _eventDispose;
    
    public SettingsProvider(string key, ISettingsService settingsService)
    {
        _settingsService = settingsService;
        _key = key;
        
        CurrentValue = _settingsService.Get<T>(key);
        _eventDispose = _settingsService.Register(key, UpdateValue);
    }
    
    /// <inheritdoc/>
    public T CurrentValue { get; private set; }

    /// <inheritdoc/>
    public event EventHandler? SettingsChanged;

    /// <inheritdoc/>
    public void Update(Action<T> updateAction)
    {
        // This method does not touch CurrentValue itself; the value refreshes only when the
        // service invokes the registered callback.
        _settingsService.Update(_key, updateAction);
    }

    private void UpdateValue()
    {
        CurrentValue = _settingsService.Get<T>(_key);
        SettingsChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        _eventDispose.Dispose();
    }
}
