using Microsoft.JSInterop;

namespace MsbtEditor.Core;

/// <summary>
/// Gives singletons the JS runtime of the current window.
/// </summary>
public interface IJsRuntimeProvider
{
    /// <summary>
    /// The JS runtime.
    /// </summary>
    IJSRuntime Runtime { get; }
}
