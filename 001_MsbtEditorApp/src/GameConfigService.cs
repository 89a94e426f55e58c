using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// Holds the game config in use, starting with the one chosen last.
/// </summary>
internal sealed class GameConfigService : IGameConfigService, IDisposable
{
    private readonly IGameConfigStore _store;
    private readonly ISettingsProvider<GameConfigSettings> _settings;

    public GameConfigService(IGameConfigStore store, ISettingsProvider<GameConfigSettings> settings, ILogger<GameConfigService> logger)
    {
        _store = store;
        _settings = settings;

        CurrentEntry = _store.Entries.FirstOrDefault(entry => entry.Id == settings.CurrentValue.LastConfig) ?? _store.Default;
        try
        {
            CurrentConfig = _store.Build(CurrentEntry);
        }
        catch (Exception ex)
        {
            // Every file type reads the current config, so a broken last choice falls back to the default.
            logger.LogError(ex, "Failed to load game config \"{Id}\"", CurrentEntry.Id);
            CurrentEntry = _store.Default;
            CurrentConfig = _store.Build(CurrentEntry);
        }

        _store.EntryWritten += OnEntryWritten;
        _store.EntriesChanged += OnEntriesChanged;
    }

    /// <inheritdoc />
    public GameConfig CurrentConfig { get; private set; }

    /// <inheritdoc />
    public IGameConfigEntry CurrentEntry { get; private set; }

    /// <inheritdoc />
    public event EventHandler? CurrentConfigChanged;

    /// <inheritdoc />
    public event EventHandler? ReloadRequired;

    /// <inheritdoc />
    public Task Load(IGameConfigEntry entry)
    {
        // Build throws on an invalid config before anything is replaced.
        CurrentConfig = _store.Build(entry);
        CurrentEntry = entry;
        _settings.Update(settings => settings.LastConfig = entry.Id);
        CurrentConfigChanged?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }

    private void OnEntryWritten(object? sender, IGameConfigEntry entry)
    {
        if (entry == CurrentEntry)
            ReloadRequired?.Invoke(this, EventArgs.Empty);
    }

    private void OnEntriesChanged(object? sender, EventArgs args)
    {
        // A deleted current config gives way to the default.
        if (!_store.Entries.Contains(CurrentEntry))
            Load(_store.Default);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        _store.EntryWritten -= OnEntryWritten;
        _store.EntriesChanged -= OnEntriesChanged;
    }
}
