/*
 * Runs a full window close request inside a bUnit context. The rendered WindowBridge's
 * OnCloseRequested reaches the Electron window handle, the app state finds a modified file and
 * raises a message dialog, and the test answers it. Cancel must return true and keep both the
 * window and the listed file. No must close the window and drop the file from the list.
 */
using Bunit;
using ElectronNET.API.Entities;
using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.App;
using MsbtEditor.App.Components.Utils;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Dialogs;
using MsbtEditor.Editors;
using MsbtEditor.Tests.Core;

namespace MsbtEditor.Tests.App;

public sealed class WindowClosingTests : BunitContext
{
    /// <summary>
    /// The page's close request goes through its WindowBridge to the window's handle, where the app state asks.
    /// </summary>
    [Theory]
    [InlineData(DialogButtons.Cancel, true)]
    [InlineData(DialogButtons.No, false)]
    public async Task ClosingWithAModifiedFile_AsksToSave_AndClosesTheWindowUnlessCancelled(DialogButtons answer, bool staysOpen)
    {
        using var paths = new TempPathProvider();
        foreach (var service in AppStateTestServices.Create(paths))
            Services.Add(service);
        var electronWindows = new ElectronNET.API.WindowManager();
        var window = await electronWindows.CreateWindowAsync(new BrowserWindowOptions { Title = "test" });
        var appInfo = Fake<IAppInfo>.Create();
        using var handle = new ElectronWindowHandle(electronWindows, new WindowManager(new InitializationDataProvider(), paths, appInfo), appInfo);
        Services.AddSingleton<IWindowHandle>(handle);
        Services.AddScoped<IAppStateService, AppStateService>();
        Services.AddScoped<IDialogStore, DialogStore>();
        Services.AddScoped<IDialogService, DialogService>();
        Services.AddSingleton(Fake<ISystemInteropService>.Create());
        Services.AddSingleton(Fake<ITextEditorProvider>.Create());
        // Loose mode returns default results for JavaScript calls the component makes, instead of
        // failing on calls that were not set up.
        JSInterop.Mode = JSRuntimeMode.Loose;
        var bridge = Render<WindowBridge>();
        var file = Services.GetRequiredService<IFileDataFactory>().Create(new VirtualFileStorageProvider("a.bin", [1]));
        file.IsModified = true;
        Services.GetRequiredService<IFileListService>().Add(file);
        var dialogs = Services.GetRequiredService<IDialogStore>();
        // Continuations run asynchronously, so the test does not resume inside the DialogsChanged
        // handler while the store is still raising its event.
        var prompted = new TaskCompletionSource<DialogModel>(TaskCreationOptions.RunContinuationsAsynchronously);
        dialogs.DialogsChanged += (_, _) =>
        {
            // DialogsChanged can fire more than once; TrySetResult keeps the first MessageDialog
            // found and ignores any later events.
            if (dialogs.FirstOrDefault(d => d.Type == typeof(MessageDialog)) is { } prompt)
                prompted.TrySetResult(prompt);
        };

        // Not awaited yet: the close waits for the dialog's answer, which the next line supplies.
        var closing = bridge.Instance.OnCloseRequested();
        (await prompted.Task.WaitAsync(TimeSpan.FromSeconds(10))).Reference.Close(answer);

        // The ten-second timeouts turn a close that never finishes into a failure instead of a
        // hung test.
        Assert.Equal(staysOpen, await closing.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Equal(staysOpen, electronWindows.BrowserWindows.Contains(window));
        Assert.Equal(staysOpen, Services.GetRequiredService<IFileListService>().Contains(file));
    }
}
