using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.App;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Dialogs;
using MsbtEditor.Editors;
using MsbtEditor.Tests.Core;

namespace MsbtEditor.Tests.App;

public sealed class WindowClosingTests
{
    [Theory]
    [InlineData(DialogButtons.Cancel, true)]
    [InlineData(DialogButtons.No, false)]
    public async Task ClosingWithAModifiedFile_AsksToSave_AndStaysOpenOnlyWhenCancelled(DialogButtons answer, bool staysOpen)
    {
        using var paths = new TempPathProvider();
        var services = AppStateTestServices.Create(paths);
        services.AddScoped<IDialogStore, DialogStore>();
        services.AddScoped<IDialogService, DialogService>();
        services.AddSingleton(Fake<ISystemInteropService>.Create());
        services.AddSingleton(Fake<ITextEditorProvider>.Create());
        using var scope = services.BuildServiceProvider().CreateScope();
        var provider = scope.ServiceProvider;
        using var appState = ActivatorUtilities.CreateInstance<AppStateService>(provider);
        var window = provider.GetRequiredService<IWindowHandle>();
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
    }
}
