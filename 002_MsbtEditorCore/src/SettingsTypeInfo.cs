/*
 * Records which settings type T is registered under a given key, as a pair of key and runtime
 * Type.
 */
namespace MsbtEditor.Core;

internal sealed class SettingsTypeInfo<T> : ISettingsTypeInfo where T : class, new()
{
    public SettingsTypeInfo(string key)
    {
        Key = key;
        Type = typeof(T);
    }
    
    /// <inheritdoc />
    public string Key { get; }
    
    /// <inheritdoc />
    public Type Type { get; }
}
