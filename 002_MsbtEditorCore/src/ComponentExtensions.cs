using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace MsbtEditor.Core;

/// <summary>
/// Helpers for components and JS interop.
/// </summary>
public static class ComponentExtensions
{
    /// <summary>
    /// Whether the reference has been bound to a rendered element.
    /// </summary>
    public static bool IsInitialized(this ElementReference reference) => !string.IsNullOrEmpty(reference.Id);

    /// <summary>
    /// Disposes the module; does nothing for null or when the circuit is already gone.
    /// </summary>
    public static async ValueTask TryDisposeAsync(this IJSObjectReference? module)
    {
        try
        {
            if (module is not null)
                await module.DisposeAsync();
        }
        catch (JSDisconnectedException)
        {
        }
    }
}
