/*
 * Exposes the config entries stored under one key of the current game config. It reads them at
 * construction and again each time the game config service reports a change, then raises
 * ConfigChanged. Dispose unsubscribes from the service.
 */
namespace MsbtEditor.Core;

internal sealed class GameConfigProvider<T> : IGameConfigProvider<T> where T : ConfigBase, new()
{
    private readonly IGameConfigService _gameConfigService;
    private readonly string _key;

    public GameConfigProvider(string key, IGameConfigService gameConfigService)
    {
        _gameConfigService = gameConfigService;
        _key = key;
        
        CurrentValue = _gameConfigService.CurrentConfig.Configs.Get<T>(_key);
        // The subscription keeps this provider reachable from the service until Dispose removes
        // it.
        _gameConfigService.CurrentConfigChanged += OnConfigUpdated;
    }

    /// <inheritdoc />
    public SingleOrArray<T> CurrentValue { get; private set; }
    
    /// <inheritdoc />
    public event EventHandler? ConfigChanged;

    private void OnConfigUpdated(object? sender, EventArgs args)
    {
        CurrentValue = _gameConfigService.CurrentConfig.Configs.Get<T>(_key);
        ConfigChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        _gameConfigService.CurrentConfigChanged -= OnConfigUpdated;
    }
}
