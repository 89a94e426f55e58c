/*
 * Reports the application initialized once every injected initialization service is.
 */
using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// Reports the application initialized once every service registered with EnsureInitialized is.
/// </summary>
internal sealed class InitializationProvider : IInitializationProvider
{
    private readonly IInitializationService[] _services;

    public InitializationProvider(IEnumerable<IInitializationService> services)
    {
        _services = services.ToArray();
        // Only services not yet initialized are watched, and each handler call checks all
        // services, so AppInitialized fires when the last pending service reports; with none
        // pending it is never raised.
        foreach (var service in _services.Where(s => !s.IsInitialized))
            service.Initialized += OnServiceInitialized;
    }

    /// <inheritdoc />
    public bool AppIsInitialized => _services.All(s => s.IsInitialized);

    /// <inheritdoc />
    public event EventHandler? AppInitialized;

    private void OnServiceInitialized(object? sender, EventArgs args)
    {
        if (AppIsInitialized)
            AppInitialized?.Invoke(this, EventArgs.Empty);
    }
}
