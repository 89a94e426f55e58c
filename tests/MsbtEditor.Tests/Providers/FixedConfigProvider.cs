using MsbtEditor.Core;

namespace MsbtEditor.Tests.Providers;

/// <summary>
/// Game config provider holding one fixed config.
/// </summary>
internal sealed class FixedConfigProvider<T>(T config) : IGameConfigProvider<T> where T : ConfigBase
{
    public SingleOrArray<T> CurrentValue { get; } = new(config);

    public event EventHandler? ConfigChanged { add { } remove { } }

    public void Dispose()
    {
    }
}
