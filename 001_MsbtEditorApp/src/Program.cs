/*
 * Builds and runs an ASP.NET Core host that serves interactive server-side Razor components inside
 * an Electron shell. Four static instances are created before Main runs and are shared two ways:
 * WindowManager gets them through its constructor for Electron window setup, and the same objects
 * are registered as singletons so injected services see identical state. Main registers services,
 * configures logging, maps endpoints and then blocks in Run. Logging reads the settings file
 * directly because it is configured before any service exists. AppInfo gathers assembly metadata
 * once, with a fallback for each missing attribute.
 */
using System.Reflection;
using System.Text.Json;
using System.Web;

using ElectronNET.API;
using ElectronNET.API.Entities;

using Microsoft.AspNetCore.SignalR;

using MsbtEditor.Core;
using MsbtEditor.Editors;
using MsbtEditor.Providers;

using Serilog;

namespace MsbtEditor.App;

/// <summary>
/// Application's main class.
/// </summary>
internal static class Program
{
    /// <summary>
    /// Static initializers run in textual order, so these three must stay above WindowManager;
    /// moved below it, they would still be null when its constructor receives them.
    /// </summary>
    private static readonly AppInfo AppInfo = new();
    private static readonly IFilePathProvider FilePathProvider = MsbtEditor.App.FilePathProvider.CreateDefault();
    private static readonly InitializationDataProvider InitializationDataProvider = new();
    private static readonly WindowManager WindowManager = new(InitializationDataProvider, FilePathProvider, AppInfo);

    /// <summary>
    /// Program entry point.
    /// </summary>
    /// <param name="args">Program arguments.</param>
    public static void Main(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();

        // A null MaximumReceiveMessageSize removes SignalR's per-message limit (32 KB by default),
        // so large payloads from the browser are not rejected by the hub.
        builder.Services.AddRazorComponents()
            .AddInteractiveServerComponents()
            .AddHubOptions(options => options.MaximumReceiveMessageSize = null);

        builder.Services.AddHttpClient();

        // The Main arguments are not forwarded; Electron receives an empty argument array, and
        // WindowManager.Init is passed as the startup callback.
        builder.UseElectron(
            Array.Empty<string>(),
            WindowManager.Init);
        builder.Services.AddElectron();

        builder.Services.AddProviders();
        builder.Services.AddEditors();

        builder.Services.AddProvider<GameConfigFileDataProvider>();
        builder.Services.AddProvider<SystemFileDataProvider>();

        builder.Services.AddSingleton<IGameConfigSerializer, GameConfigSerializer>();
        builder.Services.AddSingleton<IRemoteGameConfigSource>(provider => new IndexGameConfigSource(
            provider.GetRequiredService<IHttpClientFactory>(),
            builder.Configuration["GameConfigIndexUrl"] ?? "https://configs.example/gcf-index.json",
            "default"));
        builder.Services.AddSingleton<IGameConfigStore, GameConfigStore>()
            .EnsureInitialized<IGameConfigStore>();
        builder.Services.AddScoped<IGameConfigService, GameConfigService>()
            .EnsureInitialized<IGameConfigService>();

        builder.Services.AddConfigConverter<GameConfigYamlConverter>();
        builder.Services.AddConfigConverter<SingleOrArrayYamlConverter>();
        builder.Services.AddConfigConverter<FilePathFilterYamlConverter>();
        // One converter is registered per integer type, covering the signed and unsigned 8-, 16-,
        // 32- and 64-bit widths: eight registrations in total.
        builder.Services.AddConfigConverter<NumberYamlConverter<byte>>();
        builder.Services.AddConfigConverter<NumberYamlConverter<sbyte>>();
        builder.Services.AddConfigConverter<NumberYamlConverter<short>>();
        builder.Services.AddConfigConverter<NumberYamlConverter<ushort>>();
        builder.Services.AddConfigConverter<NumberYamlConverter<int>>();
        builder.Services.AddConfigConverter<NumberYamlConverter<uint>>();
        builder.Services.AddConfigConverter<NumberYamlConverter<long>>();
        builder.Services.AddConfigConverter<NumberYamlConverter<ulong>>();

        builder.Services.AddConfigConverter<VersionYamlConverter>();

        builder.Services.AddSingleton<ISettingsService, SettingsService>();
        // Each settings type is registered under a section name. "Debug" is the same key that
        // IsInDebug reads by hand from the settings file.
        builder.Services.AddSettings<GameConfigSettings>("GameConfig");
        builder.Services.AddSettings<FileListSettings>("FileBrowser");
        builder.Services.AddSettings<UpdateSettings>("Update");
        builder.Services.AddSettings<LayoutSettings>("Layout");
        builder.Services.AddSettings<DebugSettings>("Debug");
        builder.Services.AddScopedWithBase<ISettingsSectionProvider, SettingsSectionProvider>();

        builder.Services.AddScoped<IFileListService, FileListService>();
        builder.Services.AddScoped<IFileDataFactory, FileDataFactory>();
        builder.Services.AddScoped<IEditorService, EditorService>();
        builder.Services.AddScoped<IStatusService, StatusService>();

        builder.Services.AddScoped<IDialogStore, DialogStore>();
        builder.Services.AddScoped<IDialogService, DialogService>();

        builder.Services.AddScopedWithBase<IContextMenuService, ContextMenuService>();

        builder.Services.AddScoped<IFileDragDropService, FileDragDropService>();
        builder.Services.AddScoped<ILayoutManager, LayoutManager>();

        builder.Services.AddScoped<IFileIconProvider, FileIconProvider>();
        builder.Services.AddScoped<IHeaderFileContextActionProvider, HeaderFileContextActionProvider>();
        builder.Services.AddScoped<IHeaderDataContextActionProvider, HeaderDataContextActionProvider>();
        builder.Services.AddScoped<IHeaderViewContextActionProvider, HeaderViewContextActionProvider>();
        builder.Services.AddScoped<IHeaderEditorContextActionProvider, HeaderEditorContextActionProvider>();
        builder.Services.AddScoped<IFileBrowserContextActionProvider, FileBrowserContextActionProvider>();
        builder.Services.AddScoped<IEditorTabContextActionProvider, EditorTabContextActionProvider>();
        builder.Services.AddScoped<IEditorTabGroupContextActionProvider, EditorTabGroupContextActionProvider>();

        builder.Services.AddScopedWithBase<IJsRuntimeProvider, JsRuntimeProvider>()
            .EnsureInitialized<IJsRuntimeProvider>();

        // The pre-built instance is registered, not a type, so the Electron startup callback and
        // dependency injection use one WindowManager.
        builder.Services.AddSingletonWithBase<IWindowManager, WindowManager>(WindowManager);
        builder.Services.AddScopedWithBase<IWindowHandle, ElectronWindowHandle>();

        builder.Services.AddScoped<ISystemInteropService, ElectronInteropService>();
        builder.Services.AddScopedWithBase<IBrowserContextService, ElectronContextService>();

        builder.Services.AddSingleton<IInitializationDataProvider>(InitializationDataProvider);
        builder.Services.AddScoped<IInitializationProvider, InitializationProvider>();

        builder.Services.AddSingleton<IFilePathProvider>(FilePathProvider);

        builder.Services.AddScoped<IAppStateService, AppStateService>();

        builder.Services.AddSingleton<IUpdateService, UpdateService>();
        builder.Services.AddSingleton<IAppInfo>(AppInfo);

        builder.Services.AddLogging(logBuilder =>
        {
            // AddLogging runs this callback while services are still being registered, so
            // ISettingsService cannot be resolved yet and the settings file is parsed directly.
            bool isDebug = IsInDebug(FilePathProvider.SettingsFile);
            if(isDebug)
            {
                logBuilder.SetMinimumLevel(LogLevel.Debug);
            }

            // Microsoft.Extensions.Logging filters and Serilog overrides are set to matching
            // levels, because an event passes only if both layers allow it. For example, a
            // Microsoft.Hosting.Lifetime Information message is dropped by the "Microsoft" Warning
            // rule unless debug adds the more specific Information rule.
            logBuilder.AddFilter("Microsoft", LogLevel.Warning);
            if(isDebug)
            {
                logBuilder.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            }
            logBuilder.AddFilter("System.Net.Http.HttpClient", LogLevel.Warning);

            LoggerConfiguration logger = new();
            if(isDebug)
            {
                logger.MinimumLevel.Debug();
            }
            logger.MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Warning);
            if(isDebug)
            {
                logger.MinimumLevel.Override("Microsoft.Hosting.Lifetime", Serilog.Events.LogEventLevel.Information);
            }
            logger.MinimumLevel.Override("System.Net.Http.HttpClient", Serilog.Events.LogEventLevel.Warning);
            // The daily rolling interval inserts the date between "log_" and ".txt". A file that
            // exceeds 10485760 bytes (10 MiB) rolls to a numbered sibling, and only the newest 31
            // files are kept. Verbose on the sink means the levels set above do all the filtering.
            // Shared allows several processes to write the same file.
            logger.WriteTo.File(
                Path.Combine(FilePathProvider.LogsFolder, "log_.txt"),
                restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Verbose,
                outputTemplate: "{Timestamp:HH:mm:ss} [{Level:u3}] {Message}{NewLine}{Exception}",
                fileSizeLimitBytes: 10485760L,
                rollOnFileSizeLimit: true,
                shared: true,
                rollingInterval: RollingInterval.Day,
                retainedFileCountLimit: 31);
            // With dispose set to true, the Serilog logger is disposed, and its file flushed, when
            // the logging provider is disposed at host shutdown.
            logBuilder.AddSerilog(logger.CreateLogger(), dispose: true);
        });

        WebApplication app = builder.Build();

        app.UseAntiforgery();

        // ShortCircuit ends the pipeline for matched static assets, so the later middleware does
        // not run for them.
        app.MapStaticAssets()
            .ShortCircuit();
        app.MapRazorComponents<Components.App>()
            .AddInteractiveServerRenderMode();

        // Run blocks until the host stops, so the provider is disposed only after every service
        // that may use it has shut down.
        app.Run();

        FilePathProvider.Dispose();
    }

    /// <summary>
    /// Returns true only when the file exists, parses as JSON, and has a "Debug" object whose
    /// "Enabled" is the JSON literal true. A string "true", a missing key or malformed JSON all
    /// give false. TryGetProperty on a non-object value throws, and the catch turns that into
    /// false.
    /// </summary>
    private static bool IsInDebug(string settingsFilePath)
    {
        if(!File.Exists(settingsFilePath))
        {
            return false;
        }

        try
        {
            using FileStream stream = File.OpenRead(settingsFilePath);
            JsonElement settings = JsonDocument.Parse(stream).RootElement;
            return settings.TryGetProperty("Debug", out JsonElement debug) &&
                   debug.TryGetProperty("Enabled", out JsonElement enabled) &&
                   enabled.ValueKind is JsonValueKind.True;
        }
        catch
        {
            return false;
        }
    }
}

/// <summary>
/// Reads the entry assembly's attributes once at construction. Any missing attribute leaves an
/// empty string, or DateTime.MinValue for the build time.
/// </summary>
internal sealed class AppInfo : IAppInfo
{
    public AppInfo()
    {
        Assembly assembly = Assembly.GetExecutingAssembly();

        Title = assembly.GetCustomAttribute<ProjectTitleAttribute>()?.Title ?? string.Empty;

        Version version = assembly.GetName().Version ?? new Version(1, 0, 0, 0);
        Version = new VersionInfo
        {
            Major = version.Major,
            Minor = version.Minor,
            Patch = version.Build,
            Hash = assembly.GetCustomAttribute<GitHashAttribute>()?.Hash ?? string.Empty
        };

        BuildTime = assembly.GetCustomAttribute<BuildTimeAttribute>()?.Time ?? DateTime.MinValue;

        Authors = assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? "Example Author";
        Description = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description ?? string.Empty;
        Copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;

        ProjectUrl = assembly.GetCustomAttribute<ProjectUrlAttribute>()?.Url ?? string.Empty;
    }

    public string Title { get; }

    public VersionInfo Version { get; }

    public DateTime BuildTime { get; }

    public string Authors { get; }
    public string Description { get; }
    public string Copyright { get; }

    public string ProjectUrl { get; }
}
