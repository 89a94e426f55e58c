/*
 * Tests the game-config store and service as a container built in Start, with a LocalServer
 * answering from _files in place of the remote index. Downloaded configs, settings and the chosen
 * entry live under the temporary root, which outlives Restart, so restarting a provider shows what
 * was persisted. Tests change _files to make the remote copy update or fail, and they load entries
 * through the service to check merging, validation, reload events and fallback to the default. One
 * test renders the entry component with bUnit to see how a failed update is shown.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.App;
using MsbtEditor.App.Components.Dialogs.GameConfig;
using MsbtEditor.Core;
using MsbtEditor.Tests.App;
using MsbtEditor.Providers;
using MsbtEditor.Tests.Core;

namespace MsbtEditor.Tests.GameConfig;

/// <summary>
/// The game-config store and service, registered as Program does, against the files of
/// stubs/gameconfig-server served from a local listener.
/// </summary>
public sealed class GameConfigStoreTests : IDisposable
{
    /// <summary>
    /// The temporary root holds the settings file and the downloaded configs, and it survives
    /// Restart.
    /// </summary>
    private readonly TempPathProvider _paths = new();
    /// <summary>
    /// This is mutable so that tests can change or remove what the server returns.
    /// </summary>
    private readonly Dictionary<string, string> _files;
    private readonly LocalServer _server;
    /// <summary>
    /// This is not readonly because Restart replaces it.
    /// </summary>
    private ServiceProvider _provider;

    public GameConfigStoreTests()
    {
        // The test project copies stubs/gameconfig-server next to the tests.
        _files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "gameconfig-server"))
            .ToDictionary(file => Path.GetFileName(file), File.ReadAllText);

        // A path missing from _files gets null, which the server answers with 404.
        _server = new LocalServer(path => _files.GetValueOrDefault(path));

        // With checking on start turned off, a start does not look for updates; EntryWithAnUpdate
        // turns it on.
        File.WriteAllText(_paths.SettingsFile, """{"GameConfig":{"CheckOnStart":false}}""");
        _provider = Start();
    }

    /// <summary>
    /// The cast to the concrete store gives access to Default, FetchRemote, Download and Build.
    /// </summary>
    private GameConfigStore Store => (GameConfigStore)_provider.GetRequiredService<IGameConfigStore>();

    /// <summary>
    /// This is resolved on each use, so after Restart it comes from the new provider.
    /// </summary>
    private IGameConfigService Service => _provider.GetRequiredService<IGameConfigService>();

    [Fact]
    public void FreshStartShowsAndListsTheDefaultWithEveryConfigKey()
    {
        Assert.Same(Store.Default, Service.CurrentEntry);
        Assert.Same(Store.Default, Assert.Single(Store.Entries));
        Assert.Equal("Default", Service.CurrentEntry.DisplayName);
        Assert.True(Service.CurrentEntry.ReadOnly);
        // The default config has one entry for each registered config type key, no more and no
        // fewer.
        Assert.Equal(_provider.GetServices<IGameConfigTypeInfo>().Select(info => info.Key).Order(),
            Service.CurrentConfig.Configs.Keys.Order());
    }

    [Fact]
    public async Task DownloadedConfigIsListedAndChoosingItReloadsTheProviders()
    {
        var remote = await Store.FetchRemote();
        Assert.Equal(["example-base", "example-extended", "example-future"], remote.Select(entry => entry.Id).Order());
        await Store.Download(remote.Single(entry => entry.Id == "example-base"));
        // A downloaded config no longer appears among the remote ones offered.
        Assert.DoesNotContain(await Store.FetchRemote(), entry => entry.Id == "example-base");

        var entry = Store.Entries.Single(entry => entry.Id == "example-base");
        var bymlConfig = _provider.GetRequiredService<IGameConfigProvider<BymlConfig>>();
        var changed = false;
        bymlConfig.ConfigChanged += (_, _) => changed = true;
        await Service.Load(entry);

        Assert.True(changed);
        Assert.Same(entry, Service.CurrentEntry);
        // The Byml provider now holds the key from example-base.yaml.
        Assert.Equal(["ExampleKey"], bymlConfig.CurrentValue.Single().Hashes);
    }

    [Fact]
    public async Task EditedConfigIsRefusedWhenInvalidAndAppliedWhenValid()
    {
        var entry = await Download("example-base");
        await Service.Load(entry);
        // As AppStateService does: a reload request loads the current entry again.
        var reload = Task.CompletedTask;
        // The handler keeps the reload task so the test can await it before checking the result.
        Service.ReloadRequired += (_, _) => reload = Service.Load(Service.CurrentEntry);
        var file = (GameConfigFileData)Store.GetEditFile(entry);
        var text = await file.LoadContent();

        // An unknown top-level key makes the save throw an error that names it.
        var error = await Assert.ThrowsAnyAsync<Exception>(() => file.SaveContent(text.Replace("Byml:", "Nonsense:")));
        Assert.Contains("Nonsense", error.Message);
        // A refused save leaves the stored text unchanged.
        Assert.Equal(text, await file.LoadContent());

        await file.SaveContent(text.Replace("ExampleKey", "EditedKey"));
        // Saving valid text raises ReloadRequired; awaiting the reload ensures CurrentConfig has
        // been rebuilt.
        await reload;
        Assert.Equal(["EditedKey"], Service.CurrentConfig.Configs.Get<BymlConfig>("Byml").Single().Hashes);
    }

    [Fact]
    public async Task UpdateAppearsOnStartAfterTheRemoteCopyChanges()
    {
        var entry = await EntryWithAnUpdate();

        var reloadRequired = false;
        Service.ReloadRequired += (_, _) => reloadRequired = true;
        await Store.Update(entry);
        // After the update the flag clears and a reload is requested, and building the entry gives
        // the new remote key.
        Assert.False(entry.UpdateAvailable);
        Assert.True(reloadRequired);
        Assert.Equal(["UpdatedKey"], Store.Build(entry).Configs.Get<BymlConfig>("Byml").Single().Hashes);
    }

    [Fact]
    public async Task FailedUpdate_ShowsTheError_AndTheEntryStopsDownloading()
    {
        var entry = await EntryWithAnUpdate();
        // Removing the file makes the server answer 404, so the update fails.
        _files.Remove("example-base.yaml");
        using var context = new BunitContext();
        context.Services.AddSingleton(_provider.GetRequiredService<IGameConfigStore>());
        context.Services.AddSingleton(Service);
        context.Services.AddSingleton(Fake<IAppInfo>.Create());
        context.Services.AddSingleton(Fake<IAppStateService>.Create());
        context.Services.AddSingleton(Fake<ISystemInteropService>.Create());
        context.Services.AddScoped<IDialogStore, DialogStore>();
        context.Services.AddScoped<IDialogService, DialogService>();
        // errors counts the message dialogs that are shown; exactly one is expected.
        var errors = new MessageAnswers(context.Services.GetRequiredService<IDialogStore>(), DialogButtons.Ok);
        var item = context.Render<GameConfigEntry>(p => p.Add(e => e.Entry, entry));

        await item.Find("button[title=Update]").ClickAsync(new());

        // WaitForAssertion polls, since the click handler finishes after the click returns; the
        // entry offers the update again.
        item.WaitForAssertion(() => Assert.Contains("Update available", item.Markup));
        Assert.Equal(1, errors.Count);
    }

    [Fact]
    public async Task DeleteRemovesTheConfig()
    {
        var entry = await Download("example-base");
        await Service.Load(entry);

        await Store.Delete(entry);
        Assert.Same(Store.Default, Assert.Single(Store.Entries));
        // Deleting the current entry makes the service fall back to Default.
        Assert.Same(Store.Default, Service.CurrentEntry);
        Restart();
        // After a restart only Default is listed, so the deletion was stored on disk.
        Assert.Same(Store.Default, Assert.Single(Store.Entries));
    }

    [Fact]
    public async Task ChoiceSurvivesARestart()
    {
        await Service.Load(await Download("example-base"));
        Restart();
        Assert.Equal("example-base", Service.CurrentEntry.Id);
        // The restored entry is the same instance the store lists, not a copy.
        Assert.Same(Store.Entries.Single(entry => entry.Id == "example-base"), Service.CurrentEntry);
    }

    [Fact]
    public async Task InheritedConfigIsMergedParentFirst()
    {
        // The parent is downloaded first so that example-extended can inherit from it.
        await Download("example-base");
        await Service.Load(await Download("example-extended"));

        var configs = Service.CurrentConfig.Configs;
        // The parent's key comes before the child's, and the Sarc setting comes through the merge.
        Assert.Equal(["ExampleKey", "ExtendedKey"], configs.Get<BymlConfig>("Byml").Single().Hashes);
        Assert.True(configs.Get<SarcConfig>("Sarc").Single().CheckAlignment);
        Assert.Equal("Example game with the keys of its update.", Service.CurrentConfig.Description);
    }

    [Theory]
    [InlineData("Inherits: missing-parent")]
    [InlineData("Configs: { Unknown: {} }")]
    [InlineData("Configs: { Bcsv: { Headers: [ { Name: Column, type: nonsense } ] } }")]
    public async Task InvalidConfigKeepsTheCurrentOne(string yaml)
    {
        var entry = await Download("example-base");
        await Service.Load(entry);
        var config = Service.CurrentConfig;
        // The "default" folder matches the source name given to IndexGameConfigSource in Start.
        File.WriteAllText(Path.Combine(Path.GetDirectoryName(_paths.SettingsFile)!, "GameConfigs", "default", "example-base.yaml"), yaml);

        await Assert.ThrowsAnyAsync<Exception>(() => Service.Load(entry));
        // A failed load keeps both the previous config and the previous entry.
        Assert.Same(config, Service.CurrentConfig);
        Assert.Same(entry, Service.CurrentEntry);
    }

    [Fact]
    public async Task ConfigAboveTheAppVersionIsFlagged()
    {
        var version = new AppInfo().Version;
        // example-future requires a newer version than the app; example-base does not.
        Assert.True(version.CompareTo((await Download("example-future")).MinVersion) < 0);
        Assert.False(version.CompareTo((await Download("example-base")).MinVersion) < 0);
    }

    public void Dispose()
    {
        _provider.Dispose();
        _server.Dispose();
        _paths.Dispose();
    }

    private async Task<IGameConfigEntry> Download(string id)
    {
        await Store.Download((await Store.FetchRemote()).Single(entry => entry.Id == id));
        return Store.Entries.Single(entry => entry.Id == id);
    }

    /// <summary>
    /// This loads example-base, turns on checking at start, raises its version in the index from 1
    /// to 2 and changes its key, then restarts so that the start check finds the update. It polls
    /// up to 100 times at 50 ms, about five seconds.
    /// </summary>
    private async Task<IGameConfigEntry> EntryWithAnUpdate()
    {
        await Service.Load(await Download("example-base"));
        _provider.GetRequiredService<ISettingsProvider<GameConfigSettings>>().Update(settings => settings.CheckOnStart = true);
        // The search text must match the index exactly; otherwise nothing changes and the final
        // assertion fails.
        _files["gcf-index.json"] = _files["gcf-index.json"].Replace(
            "\"version\": \"1\", \"url\": \"example-base.yaml\"", "\"version\": \"2\", \"url\": \"example-base.yaml\"");
        _files["example-base.yaml"] = _files["example-base.yaml"].Replace("ExampleKey", "UpdatedKey");

        Restart();
        var entry = Service.CurrentEntry;
        for (var i = 0; i < 100 && !entry.UpdateAvailable; i++)
            await Task.Delay(50);
        Assert.True(entry.UpdateAvailable);
        return entry;
    }

    private void Restart()
    {
        // The old provider is disposed before the new one is built over the same temporary root.
        _provider.Dispose();
        _provider = Start();
    }

    private ServiceProvider Start()
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddHttpClient();
        services.AddProviders();
        services.AddSingleton<IFilePathProvider>(_paths);
        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddSettings<GameConfigSettings>("GameConfig");
        services.AddSingleton<IGameConfigSerializer, GameConfigSerializer>();
        services.AddSingleton<IRemoteGameConfigSource>(provider => new IndexGameConfigSource(
            provider.GetRequiredService<IHttpClientFactory>(), _server.Url + "gcf-index.json", "default"));
        services.AddSingleton<IGameConfigStore, GameConfigStore>();
        services.AddScoped<IGameConfigService, GameConfigService>();
        services.AddConfigConverter<GameConfigYamlConverter>();
        services.AddConfigConverter<SingleOrArrayYamlConverter>();
        services.AddConfigConverter<FilePathFilterYamlConverter>();
        services.AddConfigConverter<NumberYamlConverter<int>>();
        services.AddConfigConverter<VersionYamlConverter>();
        return services.BuildServiceProvider();
    }

}
