/*
 * bUnit tests that render dialog, settings, file list and context menu components against real
 * services, with a fake system interop service. Most tests render a provider component first and
 * then drive it through a service, checking both the value the service returns and the markup that
 * results. The constructor's registrations are shared by every test, and the file list helper
 * registers its own services before it renders.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.App;
using MsbtEditor.App.Components.ContextMenu;
using MsbtEditor.App.Components.Dialogs;
using MsbtEditor.App.Components.Dialogs.Base;
using MsbtEditor.Core;
using MsbtEditor.Tests.Core;

namespace MsbtEditor.Tests.App.Components;

public sealed class ShellComponentTests : BunitContext
{
    public ShellComponentTests()
    {
        // In loose mode, JavaScript calls that no test has planned for return default values
        // instead of failing the test.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddLogging();
        Services.AddSingleton(Fake<ISystemInteropService>.Create());
        Services.AddScoped<IDialogStore, DialogStore>();
        Services.AddScoped<IDialogService, DialogService>();
    }

    [Fact]
    public async Task MessageDialog_ShownThroughTheDialogService_ReturnsThePressedButton()
    {
        // The provider is rendered first so that it can show the dialog the service opens next.
        var provider = Render<DialogProvider>();

        // The task is awaited only after the click, because it completes when a button is pressed.
        var answer = Services.GetRequiredService<IDialogService>()
            .ShowMessageDialog("Save changes?", StatusType.Warning, DialogButtons.YesNoCancel, true);
        // WaitForElements waits for the provider to re-render with the dialog, and Single picks
        // "No" out of the Yes, No and Cancel buttons.
        provider.WaitForElements(".dialog button").Single(b => b.TextContent == "No").Click();

        Assert.Equal(DialogButtons.No, await answer);
        // Once the dialog is answered, it is also removed from the markup.
        provider.WaitForAssertion(() => Assert.Empty(provider.FindAll(".dialog")));
    }

    /// <summary>
    /// With preventClose false, a backdrop click closes the dialog; with true, the dialog stays
    /// open.
    /// </summary>
    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void DialogBackdrop_DismissesOnlyDialogsThatAllowClosing(bool preventClose, bool closed)
    {
        var provider = Render<DialogProvider>();
        _ = Services.GetRequiredService<IDialogService>().ShowDialog<ClosingFilesDialog>(preventClose);
        // The only dialog in the store is the one just opened, and its reference exposes the close
        // task.
        var dialog = Services.GetRequiredService<IDialogStore>().Single().Reference;

        provider.WaitForElement(".dialog-backdrop").Click();

        // IsCompleted is read right after the click, so it is true only if that click closed the
        // dialog.
        Assert.Equal(closed, dialog.WaitForClose().IsCompleted);
    }

    [Fact]
    public void SettingsDialog_RendersEachEntryWithItsComponentAndTheEntrysParameters()
    {
        // Locals captured by GetValue and SetValue let the test read back what the dialog wrote.
        var threshold = 100;
        var checkOnStart = true;
        var sections = new SettingsSectionProvider();
        sections.Add("File Browser", [new NumericOptionsEntry<int>
        {
            Title = "Virtualization Threshold", GetValue = () => threshold, SetValue = v => threshold = v,
            MinValue = 0, Size = TextFieldSize.Small
        }]);
        sections.Add("Updates", [new BoolOptionsEntry
        {
            Title = "Check on app start", Description = "Checks at start.", GetValue = () => checkOnStart,
            SetValue = v => checkOnStart = v
        }]);
        Services.AddSingleton(sections);

        var dialog = Render<SettingsDialog>();
        // The size-small selector finds the numeric field because its entry sets Size to Small.
        // The value "-5" is below MinValue 0, then "250" is entered, and only the final value is
        // asserted.
        dialog.Find("input.text-field.size-small").Change("-5");
        dialog.Find("input.text-field.size-small").Change("250");
        dialog.Find("input.toggle").Change(false);

        // The headings appear in the order their sections were added.
        Assert.Equal(["File Browser", "Updates"], dialog.FindAll("h2").Select(h => h.TextContent));
        Assert.Contains("Checks at start.", dialog.Markup);
        Assert.Equal(250, threshold);
        Assert.False(checkOnStart);
    }

    [Fact]
    public void FileList_ExpandsAContainer_AndSelectsTheClickedChild()
    {
        using var paths = new TempPathProvider();
        // After expansion, the rows are box.arc at index 0, a.msbt at 1 and b.msbt at 2, so
        // clicking index 2 selects b.msbt.
        var container = new TestContainer(paths, "box.arc", "a.msbt", "b.msbt");
        var (list, fileList) = RenderExpandedFileList(paths, container);
        fileList.FindAll(".file-item")[2].Click();

        Assert.Equal("b.msbt", list.SelectedFile?.Name);
        Assert.Contains("selected", fileList.FindAll(".file-item")[2].ClassName);
    }

    [Fact]
    public async Task FileList_MarksAnEntryAndItsArchiveOnceTheEntryIsModified_AndUnmarksTheSavedEntry()
    {
        using var paths = new TempPathProvider();
        var container = new TestContainer(paths, "box.arc", "a.msbt");
        var (_, fileList) = RenderExpandedFileList(paths, container);
        var entry = container.Children.Single();

        // Modifying the entry marks both the entry and its archive, which gives two modified
        // labels. After the entry is saved, only the archive's mark is expected to remain.
        entry.IsModified = true;
        fileList.WaitForAssertion(() => Assert.Equal(2, fileList.FindAll(".label.modified").Count));
        await entry.Save();

        fileList.WaitForAssertion(() => Assert.Equal("box.arc", fileList.Find(".label.modified").TextContent));
    }

    private (FileListService, IRenderedComponent<MsbtEditor.App.Components.FileList.FileList>) RenderExpandedFileList(
        IFilePathProvider paths, ContainerFileData container)
    {
        // The list is built outside the container and passed to the component as a parameter.
        var list = new FileListService();
        list.Add(container);
        // These registrations come before Render, which is the first point that resolves them.
        Services.AddScoped<IFileIconProvider, FileIconProvider>();
        Services.AddScoped<IFileDragDropService, FileDragDropService>();
        Services.AddScoped<IContextMenuService, ContextMenuService>();
        Services.AddSingleton(paths);
        Services.AddSingleton<ISettingsService, SettingsService>();
        Services.AddSettings<FileListSettings>("FileBrowser");

        // The empty action providers give the rows no file actions and no context actions.
        var fileList = Render<MsbtEditor.App.Components.FileList.FileList>(p => p
            .Add(c => c.List, list)
            .Add(c => c.FileActionProvider, _ => [])
            .Add(c => c.FileContextActionProvider, _ => new ContextActionCollection())
            .Add(c => c.CanDrag, true));
        // Children load asynchronously after the expander click, so the test waits for the child
        // rows plus the container row.
        fileList.Find(".expander").Click();
        fileList.WaitForAssertion(() => Assert.Equal(container.Children.Count + 1, fileList.FindAll(".file-item").Count));
        return (list, fileList);
    }

    [Fact]
    public async Task ContextMenu_ClickingAnAction_ClosesTheMenuThenRunsTheAction()
    {
        // The service is registered under its concrete type, which is the type the test resolves
        // below.
        Services.AddScoped<ContextMenuService>();
        var menu = Render<ContextMenuProvider>();
        var service = Services.GetRequiredService<ContextMenuService>();
        var log = new List<string>();

        // Open runs on the renderer's dispatcher through InvokeAsync. The on-close callback logs
        // "closed" so the test can compare its order with the action.
        await menu.InvokeAsync(() => service.Open(new ContextActionCollection(new ContextActionGroup("file",
            [new ContextAction { Label = "Save", OnClick = () => { log.Add("action"); return Task.CompletedTask; } }])),
            default, MenuPosition.Below, () => log.Add("closed"), true));
        menu.Find(".context-menu button").Click();

        // The menu's close callback must run before the clicked action.
        Assert.Equal(["closed", "action"], log);
        menu.WaitForAssertion(() => Assert.Empty(menu.FindAll(".context-menu")));
    }

    /// <summary>
    /// Container whose children are empty leaf files with the given names.
    /// </summary>
    private sealed class TestContainer(IFilePathProvider paths, string name, params string[] children)
        : ContainerFileData(paths, new VirtualFileStorageProvider(name, []), null)
    {
        /// <summary>
        /// Each call builds a new list with one empty leaf file per child name.
        /// </summary>
        protected override Task<List<FileData>> LoadChildren()
            => Task.FromResult(children.Select(c => (FileData)new TestLeafFile(new VirtualFileStorageProvider(c, [])))
                .ToList());

        /// <summary>
        /// Saving writes nothing, so Save only changes the file's state in memory.
        /// </summary>
        protected override Task InternalSave() => Task.CompletedTask;
    }
}
