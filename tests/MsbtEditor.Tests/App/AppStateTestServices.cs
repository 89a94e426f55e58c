/*
 * Builds the app's services with real settings, file list, editor, status, layout and
 * context-action implementations, and single shared fakes for the window handle, game configs,
 * window manager and browser context. The collection is returned unbuilt so a test can add its own
 * registrations before building a provider. MessageAnswers subscribes to a dialog store's change
 * event and closes any open message dialog with a fixed button, counting the dialogs it answered.
 * Construct it before the code under test opens dialogs, because it only reacts to changes raised
 * after it subscribes.
 */
using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.App;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Dialogs;

namespace MsbtEditor.Tests.App;

/// <summary>
/// The app's services that AppStateService is built from, with fakes for the window, game configs
/// and browser context; the caller adds the dialog service and the text editor provider.
/// </summary>
internal static class AppStateTestServices
{
    public static ServiceCollection Create(IFilePathProvider paths)
    {
        var services = new ServiceCollection();
        services.AddLogging();
        // The caller's instance is registered as it is, and the container does not dispose
        // instances passed in this way, so disposing paths stays with the caller.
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
        services.AddScoped<ILayoutManager, LayoutManager>();
        services.AddScoped<ISettingsSectionProvider, SettingsSectionProvider>();
        services.AddScoped<IHeaderFileContextActionProvider, HeaderFileContextActionProvider>();
        services.AddScoped<IHeaderDataContextActionProvider, HeaderDataContextActionProvider>();
        services.AddScoped<IHeaderViewContextActionProvider, HeaderViewContextActionProvider>();
        services.AddScoped<IFileBrowserContextActionProvider, FileBrowserContextActionProvider>();
        services.AddScoped<IEditorTabContextActionProvider, EditorTabContextActionProvider>();
        services.AddScoped<IEditorTabGroupContextActionProvider, EditorTabGroupContextActionProvider>();
        services.AddSingleton<IInitializationDataProvider, InitializationDataProvider>();
        // Each fake is created once and registered as an instance, so every service that resolves
        // it receives the same object.
        services.AddSingleton(Fake<IWindowHandle>.Create());
        services.AddSingleton(Fake<IGameConfigStore>.Create());
        services.AddSingleton(Fake<IGameConfigService>.Create());
        services.AddSingleton(Fake<IWindowManager>.Create());
        services.AddSingleton(Fake<IBrowserContextService>.Create());
        return services;
    }
}

/// <summary>
/// Answers each message dialog with the given button as soon as it opens, and counts them.
/// </summary>
internal sealed class MessageAnswers
{
    public MessageAnswers(IDialogStore dialogs, DialogButtons answer)
    {
        dialogs.DialogsChanged += (_, _) =>
        {
            // Only the first message dialog is taken on each change, and other dialog types are
            // left open; with two message dialogs open, one change answers one of them.
            if (dialogs.FirstOrDefault(d => d.Type == typeof(MessageDialog)) is { } message)
            {
                // The count goes up before Close, so it already includes the dialog being closed.
                Count++;
                message.Reference.Close(answer);
            }
        };
    }

    public int Count { get; private set; }
}
