using Microsoft.Extensions.DependencyInjection;

namespace MsbtEditor.Core;

/// <summary>
/// Class for telling DI to initialize a service early.
/// </summary>
internal class InitializationHandle<T> : IInitializationService where T : class
{
    public InitializationHandle(IServiceProvider provider)
    {
        // Resolving T here forces its construction as soon as this handle is resolved.
        provider.GetRequiredService<T>();
    }

    /// <inheritdoc />
    public bool IsInitialized => true;

    /// <inheritdoc />
    public event EventHandler? Initialized
    {
        // The event never fires, because initialization is already complete once the constructor
        // returns.
        add { }
        remove { }
    }
}
