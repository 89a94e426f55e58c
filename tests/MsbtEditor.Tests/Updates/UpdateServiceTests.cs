/*
 * Checks the update service and its UI against a LocalServer that answers with a release list. The
 * dialog offers a newer release for manual download, the status bar opens the dialog, and a
 * stopped server shows a failure. A check can run when the service starts, the release page link
 * goes to the shell, and only the newest tag above the app version is offered. Each test builds
 * the service through CreateService with the server's URL in an in-memory configuration, and bUnit
 * renders the components.
 */
using Bunit;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MsbtEditor.App;
using MsbtEditor.App.Components.Dialogs;
using MsbtEditor.App.Components.Dialogs.Base;
using MsbtEditor.App.Components.Layout;
using MsbtEditor.Core;

namespace MsbtEditor.Tests.Updates;

public sealed class UpdateServiceTests : BunitContext
{
    /// <summary>
    /// The description holds markdown that the dialog shows as plain text. Code marks become
    /// quotes, a link keeps only its words, and the part after the blank line is dropped.
    /// </summary>
    private const string NewerRelease = """
        [{ "name": "Version 1.1.0", "tag_name": "v1.1.0", "released_at": "2026-12-01T10:00:00Z",
           "description": "Adds `Find` and fixes [saving](#12).\n\nFull changelog", "commit": { "id": "4b1e6a0c" } }]
        """;

    /// <summary>
    /// A fake that records its calls, so a test can check what was handed to the shell.
    /// </summary>
    private readonly ISystemInteropService _shell = Fake<ISystemInteropService>.Create();

    public UpdateServiceTests()
    {
        // Loose mode makes unplanned JS calls from the components return defaults instead of
        // failing.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddLogging();
        Services.AddSingleton(_shell);
        Services.AddScoped<IDialogStore, DialogStore>();
        Services.AddScoped<IDialogService, DialogService>();
    }

    [Fact]
    public void CheckForUpdate_ShowsTheNewerReleaseFromTheServer_AsManualDownload()
    {
        using var server = new LocalServer(_ => NewerRelease);
        Services.AddSingleton<IUpdateService>(CreateService(server.Url));

        var dialog = Render<UpdateDialog>();

        // The check finishes after the first render, so the assertion is retried until it holds.
        dialog.WaitForAssertion(() => Assert.Contains("A new version is available.", dialog.Markup));
        Assert.Equal("Version 1.1.0 v1.1.0", dialog.Find(".update-title").TextContent);
        Assert.Equal("Released 2026-12-01", dialog.Find(".update-date").TextContent);
        Assert.Equal("Adds \"Find\" and fixes saving.", dialog.Find(".update-notes").TextContent);
        // No Install or Restart button appears; the release is offered only as a manual download.
        Assert.DoesNotContain(dialog.FindAll("button"), b => b.TextContent is "Install" or "Restart");
    }

    [Fact]
    public async Task StatusBar_SaysUpdateAvailable_AndOpensTheDialog()
    {
        using var server = new LocalServer(_ => NewerRelease);
        var service = CreateService(server.Url);
        // Checking before registering makes the status bar render with the new version already
        // found.
        await service.Check();
        Services.AddSingleton<IUpdateService>(service);
        Services.AddSingleton(Fake<IContextMenuService>.Create());
        Services.AddSingleton(Fake<IGameConfigService>.Create());
        Services.AddSingleton(Fake<IBrowserContextService>.Create());
        Services.AddSingleton(Fake<IStatusService>.Create());
        Services.AddSingleton(Fake<IAppStateService>.Create());
        // The dialog provider is rendered so that a dialog opened from the status bar has
        // somewhere to appear.
        var provider = Render<DialogProvider>();

        var item = Render<StatusBar>().FindAll("button").Single(b => b.TextContent.Contains("Update available"));
        item.Click();

        provider.WaitForAssertion(() => Assert.Equal("Version 1.1.0 v1.1.0", provider.Find(".update-title").TextContent));
    }

    [Fact]
    public void CheckForUpdate_WithTheServerStopped_ShowsTheFailure()
    {
        // FreePort gives a port with no server listening, so the request fails.
        Services.AddSingleton<IUpdateService>(CreateService($"http://127.0.0.1:{LocalServer.FreePort()}/"));

        var dialog = Render<UpdateDialog>();

        dialog.WaitForAssertion(() => Assert.Contains("Failed to check for updates.", dialog.Markup));
        Assert.Empty(dialog.FindAll(".update-info"));
    }

    [Fact]
    public async Task CheckOnStart_RunsTheCheckWhenTheServiceStarts()
    {
        using var server = new LocalServer(_ => NewerRelease);

        var service = CreateService(server.Url, checkOnStart: true);

        // Polls up to 200 times at 25 ms, about five seconds in all, because the start check is
        // not awaited by the test.
        for (var i = 0; i < 200 && service.State != UpdateState.NewVersionFound; i++)
            await Task.Delay(25);
        Assert.Equal(UpdateState.NewVersionFound, service.State);
    }

    [Fact]
    public void ReleasePage_HandsTheReleaseLinkToTheShell()
    {
        using var server = new LocalServer(_ => NewerRelease);
        Services.AddSingleton<IUpdateService>(CreateService(server.Url));
        var dialog = Render<UpdateDialog>();

        // The first action button opens the release page.
        dialog.WaitForElement(".update-actions button").Click();

        dialog.WaitForAssertion(() =>
        {
            // The cast through object reaches the fake behind the interface so the test can read
            // its recorded calls.
            var call = Assert.Single(((Fake<ISystemInteropService>)(object)_shell).Calls);
            Assert.Equal(("OpenExternalUrl", "https://gitlab.com/example-dev/msbt-editor/-/releases/v1.1.0"), (call.Method.Name, call.Args![0]));
        });
    }

    /// <remarks>The app's own version is 1.0.0.</remarks>
    [Theory]
    [InlineData("v1.0.0", UpdateState.Idle, "1.0.0")]
    [InlineData("1.1.0", UpdateState.NewVersionFound, "1.1.0")]
    [InlineData("v1.1.0", UpdateState.NewVersionFound, "1.1.0")]
    [InlineData("v1.2.0,v1.3.0,v1.1.0", UpdateState.NewVersionFound, "1.3.0")]
    public async Task Check_OffersOnlyTheNewestTagNewerThanTheApp(string tags, UpdateState state, string version)
    {
        // Each tag becomes a release named after it. With the app at 1.0.0, an equal tag leaves
        // the state Idle, and the v prefix is optional. Among several newer tags the highest is
        // offered, whatever their order.
        var releases = tags.Split(',').Select(t => $$"""{ "name": "{{t}}", "tag_name": "{{t}}", "description": "" }""");
        using var server = new LocalServer(_ => $"[{string.Join(',', releases)}]");
        var service = CreateService(server.Url);

        await service.Check();

        Assert.Equal(state, service.State);
        Assert.Equal(version, service.UpdateInfo?.Version.ToShortString());
    }

    /// <summary>
    /// Release info is read from the server URL plus releases, and the feed URL is the server root.
    /// </summary>
    private static UpdateService CreateService(string url, bool checkOnStart = false) => new(null!, new ClientFactory(),
        new AppInfo(), new Settings(checkOnStart), NullLogger<UpdateService>.Instance, new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["UpdateReleaseInfoUrl"] = url + "releases", ["UpdateFeedUrl"] = url
            }).Build());

    /// <summary>
    /// Hands out a new HttpClient for every name.
    /// </summary>
    private sealed class ClientFactory : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new();
    }

    /// <summary>
    /// Settings held in memory: SettingsChanged ignores subscribers, and Update applies the action
    /// to the single current value.
    /// </summary>
    private sealed class Settings(bool checkOnStart) : ISettingsProvider<UpdateSettings>
    {
        public UpdateSettings CurrentValue { get; } = new() { CheckOnStart = checkOnStart };

        public event EventHandler? SettingsChanged { add { } remove { } }

        public void Update(Action<UpdateSettings> updateAction) => updateAction(CurrentValue);

        public void Dispose() { }
    }
}
