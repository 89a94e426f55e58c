/*
 * Keeps the game configs: a built-in default read from the embedded DefaultGameConfig.yaml
 * resource, and downloads stored as id.yaml in a folder per source, listed in index.json.
 * Download, Update and Delete keep the list in memory, the YAML files and the index in step, then
 * raise EntriesChanged or EntryWritten. Build resolves an entry's Inherits chain and merges it
 * into one validated config. FetchRemote caches the source's rows, which Update reads.
 */
using System.Text;
using System.Text.Json;
using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// The installed game configs: the built-in default and the downloads kept as YAML files in the
/// data folder, listed in an index.json of the rows they were installed from.
/// </summary>
internal sealed class GameConfigStore : IGameConfigStore
{
    private readonly IGameConfigSerializer _serializer;
    private readonly IRemoteGameConfigSource _source;
    private readonly ILogger<GameConfigStore> _logger;
    private readonly string _folder;
    private readonly string _indexFile;
    private readonly string _defaultYaml;
    private readonly List<InstalledGameConfigEntry> _installed;
    /// <summary>
    /// Filled by FetchRemote; Update looks up its row here, so it needs an earlier successful
    /// fetch.
    /// </summary>
    private RemoteGameConfigEntry[] _remote = [];

    public GameConfigStore(IFilePathProvider filePathProvider, IGameConfigSerializer serializer,
        IRemoteGameConfigSource source, ISettingsProvider<GameConfigSettings> settings, ILogger<GameConfigStore> logger)
    {
        _serializer = serializer;
        _source = source;
        _logger = logger;
        // The folder sits beside the settings file, one per source name, so configs from different
        // sources keep separate files and indexes.
        _folder = Path.Combine(Path.GetDirectoryName(filePathProvider.SettingsFile)!, "GameConfigs", source.Name);
        _indexFile = Path.Combine(_folder, "index.json");

        using (var reader = new StreamReader(typeof(GameConfigStore).Assembly.GetManifestResourceStream("DefaultGameConfig.yaml")!))
            _defaultYaml = reader.ReadToEnd();
        // The default comes from an empty record, so its id and version are empty and its file
        // path is null, which makes it read-only.
        Default = CreateEntry(new RemoteGameConfigEntry { DisplayName = "Default" }, null, _defaultYaml);

        var records = File.Exists(_indexFile)
            ? JsonSerializer.Deserialize<RemoteGameConfigEntry[]>(File.ReadAllText(_indexFile), JsonSerializerOptions.Web)!
            : [];
        // Each row of the index needs its YAML file present; the file is read at once to fill Game
        // and MinVersion.
        _installed = records.Select(record => CreateEntry(record, GetPath(record.Id), File.ReadAllText(GetPath(record.Id)))).ToList();

        // The update check runs in the background without being awaited, and CheckForUpdates only
        // logs its failures.
        if (settings.CurrentValue.CheckOnStart)
            _ = CheckForUpdates();
    }

    /// <summary>
    /// The built-in read-only config; its id is empty.
    /// </summary>
    public IGameConfigEntry Default { get; }

    /// <summary>
    /// The default followed by the downloaded configs.
    /// </summary>
    public IReadOnlyList<IGameConfigEntry> Entries => [Default, .._installed];

    /// <summary>
    /// Raised when a config was downloaded or deleted.
    /// </summary>
    public event EventHandler? EntriesChanged;

    /// <summary>
    /// Raised when a config's file was saved from the editor or updated.
    /// </summary>
    public event EventHandler<IGameConfigEntry>? EntryWritten;

    /// <summary>
    /// Reads the entry's config and the configs it inherits from, merges them parent first and
    /// validates the result; content replaces the entry's own file text when given.
    /// </summary>
    public GameConfig Build(IGameConfigEntry entry, string? content = null)
    {
        // chain[0] is the entry itself, and each later item is the parent of the one before it.
        var chain = new List<GameConfig> { _serializer.Deserialize(content ?? ReadText(entry)) };
        var visited = new HashSet<string> { entry.Id };
        while (chain[^1].Inherits.Length > 0)
        {
            var parentId = chain[^1].Inherits;
            // visited starts with the entry's own id, so a loop is stopped: for a inheriting b
            // inheriting a, b is added, then adding a fails and the exception is thrown.
            if (!visited.Add(parentId))
                throw new InvalidDataException($"Game config \"{parentId}\" inherits from itself.");
            // Parents are looked up among the downloaded configs only, so the default cannot be
            // inherited from.
            var parent = _installed.FirstOrDefault(e => e.Id == parentId)
                         ?? throw new InvalidDataException($"Inherited game config \"{parentId}\" is not installed.");
            chain.Add(_serializer.Deserialize(ReadText(parent)));
        }

        var config = new GameConfig();
        // Merging from the far end of the chain applies a child's values after its parent's; for a
        // inheriting b inheriting c the order is c, b, a.
        for (var i = chain.Count - 1; i >= 0; i--)
            config.Merge(chain[i]);
        config.Validate(_folder);
        return config;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<IRemoteGameConfigEntry>> FetchRemote()
    {
        _remote = await _source.Fetch();
        foreach (var entry in _installed)
        {
            // An update is flagged when the source lists the same id with another version string;
            // an entry the source no longer lists is marked as having none.
            var updateAvailable = _remote.Any(remote => remote.Id == entry.Id && remote.Version != entry.Record.Version);
            if (updateAvailable == entry.UpdateAvailable)
                continue;
            entry.UpdateAvailable = updateAvailable;
            entry.OnMetadataChanged();
        }

        // The result holds the remote configs that are not installed yet.
        return _remote.Where(remote => _installed.All(entry => entry.Id != remote.Id));
    }

    /// <inheritdoc />
    public async Task Download(IRemoteGameConfigEntry entry)
    {
        var record = (RemoteGameConfigEntry)entry;
        var yaml = await _source.Download(record);
        Directory.CreateDirectory(_folder);
        await File.WriteAllTextAsync(GetPath(record.Id), yaml);
        _installed.Add(CreateEntry(record, GetPath(record.Id), yaml));
        SaveIndex();
        EntriesChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <inheritdoc />
    public async Task Update(IGameConfigEntry entry)
    {
        var installed = (InstalledGameConfigEntry)entry;
        // First throws when the cached rows hold no row with this id, before anything is
        // downloaded or written.
        var record = _remote.First(remote => remote.Id == entry.Id);
        var yaml = await _source.Download(record);
        await File.WriteAllTextAsync(installed.FilePath!, yaml);
        installed.Record = record;
        installed.UpdateAvailable = false;
        SetInfo(installed, yaml);
        SaveIndex();
        installed.OnMetadataChanged();
        // GameConfigService listens for this and asks for a reload when the updated entry is the
        // one in use.
        EntryWritten?.Invoke(this, entry);
    }

    /// <inheritdoc />
    public Task Delete(IGameConfigEntry entry)
    {
        var installed = (InstalledGameConfigEntry)entry;
        File.Delete(installed.FilePath!);
        _installed.Remove(installed);
        SaveIndex();
        EntriesChanged?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public FileData GetEditFile(IGameConfigEntry entry)
    {
        var filePath = ((InstalledGameConfigEntry)entry).FilePath;
        // The default has no file, so its text is offered through a virtual storage named
        // Default.yaml.
        IStorageProvider storage = filePath is null
            ? new VirtualFileStorageProvider("Default.yaml", Encoding.UTF8.GetBytes(_defaultYaml))
            : new FileStorageProvider(filePath);
        // A save is refused when the edited text does not build into a valid config.
        return new GameConfigFileData(storage, entry, content => Task.FromResult(Build(entry, content)),
            _ => EntryWritten?.Invoke(this, entry));
    }

    private InstalledGameConfigEntry CreateEntry(RemoteGameConfigEntry record, string? filePath, string yaml)
    {
        var entry = new InstalledGameConfigEntry(record, filePath);
        SetInfo(entry, yaml);
        return entry;
    }

    private void SetInfo(InstalledGameConfigEntry entry, string yaml)
    {
        var info = _serializer.DeserializeInfo(yaml);
        entry.Game = info.Game;
        entry.MinVersion = info.MinVersion;
    }

    private string ReadText(IGameConfigEntry entry)
        => ((InstalledGameConfigEntry)entry).FilePath is { } filePath ? File.ReadAllText(filePath) : _defaultYaml;

    private string GetPath(string id) => Path.Combine(_folder, id + ".yaml");

    private void SaveIndex()
        => File.WriteAllText(_indexFile, JsonSerializer.Serialize(_installed.Select(entry => entry.Record), JsonSerializerOptions.Web));

    private async Task CheckForUpdates()
    {
        try
        {
            await FetchRemote();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to check for game config updates");
        }
    }
}
