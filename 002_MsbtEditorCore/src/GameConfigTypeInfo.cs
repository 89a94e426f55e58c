/*
 * Records which config type T is registered under a given key, as a pair of key and runtime Type.
 */
namespace MsbtEditor.Core;

internal sealed class GameConfigTypeInfo<T> : IGameConfigTypeInfo where T : ConfigBase, new()
{
    public GameConfigTypeInfo(string key)
    {
        Key = key;
        Type = typeof(T);
    }
    
    /// <inheritdoc />
    public string Key { get; }
    
    /// <inheritdoc />
    public Type Type { get; }
}
