using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.App;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Dialogs;
using MsbtEditor.Editors;

namespace MsbtEditor.Tests.App;

public sealed class WindowClosingTests
{
    [Theory]
    [InlineData(DialogButtons.Cancel, true)]
    [InlineData(DialogButtons.No, false)]
    public async Task ClosingWithAModifiedFile_AsksToSave_AndStaysOpenOnlyWhenCancelled(DialogButtons answer, bool staysOpen)
    {
        var paths = new TestFilePathProvider();
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IFilePathProvider>(paths);
        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddSettings<FileListSettings>("FileBrowser");
        services.AddSettings<UpdateSettings>("Update");
        services.AddSettings<LayoutSettings>("Layout");
        services.AddSettings<DebugSettings>("Debug");
        services.AddProvider<SystemFileDataProvider>();
        services.AddScoped<IFileDataFactory, FileDataFactory>();
        services.AddScoped<IFileListService, FileListService>();
        services.AddScoped<IEditorService, EditorService>();
        services.AddScoped<IStatusService, StatusService>();
        services.AddScoped<IDialogStore, DialogStore>();
        services.AddScoped<IDialogService, DialogService>();
        services.AddScoped<ILayoutManager, LayoutManager>();
        services.AddScoped<ISettingsSectionProvider, SettingsSectionProvider>();
        services.AddScoped<IHeaderFileContextActionProvider, HeaderFileContextActionProvider>();
        services.AddScoped<IHeaderDataContextActionProvider, HeaderDataContextActionProvider>();
        services.AddScoped<IHeaderViewContextActionProvider, HeaderViewContextActionProvider>();
        services.AddScoped<IFileBrowserContextActionProvider, FileBrowserContextActionProvider>();
        services.AddScoped<IEditorTabContextActionProvider, EditorTabContextActionProvider>();
        services.AddScoped<IEditorTabGroupContextActionProvider, EditorTabGroupContextActionProvider>();
        services.AddSingleton<IInitializationDataProvider, InitializationDataProvider>();
        var window = Fake<IWindowHandle>.Create();
        services.AddSingleton(window);
        services.AddSingleton(Fake<ISystemInteropService>.Create());
        services.AddSingleton(Fake<ITextEditorProvider>.Create());
        services.AddSingleton(Fake<IGameConfigStore>.Create());
        services.AddSingleton(Fake<IGameConfigService>.Create());
        services.AddSingleton(Fake<IWindowManager>.Create());
        services.AddSingleton(Fake<IBrowserContextService>.Create());
        using var scope = services.BuildServiceProvider().CreateScope();
        var provider = scope.ServiceProvider;
        using var appState = ActivatorUtilities.CreateInstance<AppStateService>(provider);
        var file = provider.GetRequiredService<IFileDataFactory>().Create(new VirtualFileStorageProvider("a.bin", [1]));
        file.IsModified = true;
        provider.GetRequiredService<IFileListService>().Add(file);
        var dialogs = provider.GetRequiredService<IDialogStore>();
        var prompted = new TaskCompletionSource<DialogModel>(TaskCreationOptions.RunContinuationsAsynchronously);
        dialogs.DialogsChanged += (_, _) =>
        {
            if (dialogs.FirstOrDefault(d => d.Type == typeof(MessageDialog)) is { } prompt)
                prompted.TrySetResult(prompt);
        };

        var closing = Task.Run(() => ((Fake<IWindowHandle>)(object)window).Raise<IWindowHandle.WindowClosingEventHandler, bool>(
            "WindowClosing", handler => handler(window, EventArgs.Empty)));
        (await prompted.Task.WaitAsync(TimeSpan.FromSeconds(10))).Reference.Close(answer);

        Assert.Equal(staysOpen, await closing);
        Assert.Equal(staysOpen, provider.GetRequiredService<IFileListService>().Contains(file));
        Directory.Delete(paths.DataFolder, true);
    }

    /// <summary>
    /// Stands in for a service the test does not use: members return defaults, and event handlers
    /// are kept so the test can raise them.
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        private readonly Dictionary<string, Delegate> _handlers = [];

        public static T Create() => DispatchProxy.Create<T, Fake<T>>();

        public TResult Raise<THandler, TResult>(string name, Func<THandler, TResult> raise) => raise((THandler)(object)_handlers[name]);

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            if (method!.Name.StartsWith("add_"))
                _handlers[method.Name[4..]] = (Delegate)args![0]!;
            var type = method.ReturnType;
            return type == typeof(Task) ? Task.CompletedTask : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
