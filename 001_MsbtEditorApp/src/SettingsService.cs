/*
 * Stores settings as one JSON object per key in a single file. Get deserializes a key's object on
 * first use and caches it, so later calls return the same instance; Update changes that instance,
 * rewrites the whole file and then calls the key's listeners. Register adds a listener and returns
 * a handle whose Dispose removes it.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// Keeps the settings in one JSON file, one object per key, with the C# property names.
/// </summary>
internal sealed class SettingsService : ISettingsService
{
    private static readonly JsonSerializerOptions WriteOptions = new() { WriteIndented = true };

    private readonly string _settingsFile;
    private readonly JsonObject _root;
    private readonly Dictionary<string, object> _values = [];
    private readonly Dictionary<string, List<Action>> _listeners = [];
    private readonly Lock _lock = new();

    public SettingsService(IFilePathProvider filePathProvider)
    {
        _settingsFile = filePathProvider.SettingsFile;
        try
        {
            // A file whose top level is not a JSON object is treated like a missing file.
            _root = File.Exists(_settingsFile) ? JsonNode.Parse(File.ReadAllText(_settingsFile)) as JsonObject ?? [] : [];
        }
        catch (JsonException)
        {
            // Unreadable settings start from the defaults, as Program.IsInDebug does.
            _root = [];
        }
    }

    /// <inheritdoc />
    public T Get<T>(string key) where T : class, new()
    {
        lock (_lock)
        {
            if (!_values.TryGetValue(key, out var value))
            {
                // A key missing from the file gets a new T with its default values.
                value = _root[key]?.Deserialize<T>() ?? new T();
                _values[key] = value;
            }
            return (T)value;
        }
    }

    /// <inheritdoc />
    public IDisposable Register(string key, Action onChanged)
    {
        lock (_lock)
        {
            if (!_listeners.TryGetValue(key, out var list))
                _listeners[key] = list = [];
            list.Add(onChanged);
        }
        return new Registration(() =>
        {
            lock (_lock)
                _listeners[key].Remove(onChanged);
        });
    }

    /// <inheritdoc />
    public void Update<T>(string key, Action<T> update) where T : class, new()
    {
        Action[] listeners;
        lock (_lock)
        {
            var value = Get<T>(key);
            update(value);
            _root[key] = JsonSerializer.SerializeToNode(value);
            Directory.CreateDirectory(Path.GetDirectoryName(_settingsFile)!);
            File.WriteAllText(_settingsFile, _root.ToJsonString(WriteOptions));
            // Listeners are copied under the lock and called after it is released, so a listener
            // that disposes its registration does not change the list being iterated, and other
            // threads are not held while listeners run.
            listeners = _listeners.TryGetValue(key, out var list) ? [.. list] : [];
        }

        foreach (var listener in listeners)
            listener();
    }

    private sealed class Registration(Action dispose) : IDisposable
    {
        public void Dispose() => dispose();
    }
}
