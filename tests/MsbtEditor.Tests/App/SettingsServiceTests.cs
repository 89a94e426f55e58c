/*
 * Tests the settings service's JSON file. Each settings type is stored as an object under its own
 * top-level key, and keys already in the file survive an update. A newly built service reads saved
 * values back. Change callbacks fire only for their own key until their registration is disposed.
 * A missing or truncated file yields defaults. Every test works on TempPathProvider's
 * SettingsFile, which Dispose removes.
 */
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.App;
using MsbtEditor.Core;
using MsbtEditor.Tests.Core;

namespace MsbtEditor.Tests.App;

public sealed class SettingsServiceTests : IDisposable
{
    private readonly TempPathProvider _paths = new();

    [Fact]
    public void Update_WritesOneObjectPerKey_AndANewServiceReadsItBack()
    {
        // Pre-seeds an unrelated key, so the later check shows an update merges into the file
        // instead of rewriting it from scratch.
        File.WriteAllText(_paths.SettingsFile, """{"Other":{"Kept":1}}""");
        using var services = BuildServices();
        var debug = services.GetRequiredService<ISettingsProvider<DebugSettings>>();

        debug.Update(s => s.Enabled = true);
        services.GetRequiredService<ISettingsProvider<UpdateSettings>>().Update(s => s.CheckOnStart = false);

        Assert.True(debug.CurrentValue.Enabled);
        // Program.IsInDebug reads the file itself: Debug.Enabled must be a JSON true.
        var root = JsonDocument.Parse(File.ReadAllText(_paths.SettingsFile)).RootElement;
        Assert.Equal(JsonValueKind.True, root.GetProperty("Debug").GetProperty("Enabled").ValueKind);
        Assert.Equal(1, root.GetProperty("Other").GetProperty("Kept").GetInt32());
        // A second provider has no in-memory state from the first, so these values can only come
        // from the file.
        using var reloaded = BuildServices();
        Assert.True(reloaded.GetRequiredService<ISettingsProvider<DebugSettings>>().CurrentValue.Enabled);
        Assert.False(reloaded.GetRequiredService<ISettingsProvider<UpdateSettings>>().CurrentValue.CheckOnStart);
    }

    [Fact]
    public void Update_NotifiesOnlyTheKeysRegistrationsUntilDisposed()
    {
        var service = new SettingsService(_paths);
        var calls = new List<string>();
        // Only the Debug registration is kept for disposal. The Update callback stays registered
        // but never runs, because only Debug is updated.
        var registration = service.Register("Debug", () => calls.Add("Debug"));
        service.Register("Update", () => calls.Add("Update"));

        service.Update<DebugSettings>("Debug", s => s.Enabled = true);
        registration.Dispose();
        service.Update<DebugSettings>("Debug", s => s.Enabled = false);

        // One entry: the first update notified Debug, and the second came after its registration
        // was disposed.
        Assert.Equal(["Debug"], calls);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("{\"Update\":")]
    public void Get_WithoutAReadableFile_GivesTheDefaults(string? content)
    {
        if (content != null)
            File.WriteAllText(_paths.SettingsFile, content);

        // Both rows must give the default settings object, whose CheckOnStart is true.
        Assert.True(new SettingsService(_paths).Get<UpdateSettings>("Update").CheckOnStart);
    }

    /// <summary>
    /// Registers the keyed settings providers the same way in each call, so a second call works as
    /// a fresh start over the same file.
    /// </summary>
    private ServiceProvider BuildServices()
    {
        var services = new ServiceCollection();
        services.AddSingleton<IFilePathProvider>(_paths);
        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddSettings<UpdateSettings>("Update");
        services.AddSettings<DebugSettings>("Debug");
        return services.BuildServiceProvider();
    }

    public void Dispose() => _paths.Dispose();
}
