using Microsoft.JSInterop;
using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// Hands out the JS runtime of the window's circuit.
/// </summary>
internal sealed class JsRuntimeProvider : IJsRuntimeProvider
{
    public JsRuntimeProvider(IJSRuntime runtime)
    {
        Runtime = runtime;
    }

    /// <inheritdoc />
    public IJSRuntime Runtime { get; }
}
