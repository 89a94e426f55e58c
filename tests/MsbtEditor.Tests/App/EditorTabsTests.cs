/*
 * Tests that the app state and editor service treat one file shown in two split groups as a single
 * file when closing, clearing or loading tabs, and that folder and file loading keep the file list
 * consistent. The constructor builds a fresh service scope for each test. In that scope every
 * message prompt is answered No by MessageAnswers, so a prompt is counted but never blocks.
 * OpenInTwoGroups is the shared setup: it loads one Tab into the active group and duplicates it to
 * the right, leaving two child nodes under the root. Dispose tears down the app state before the
 * scope and the temp paths.
 */
using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.App;
using MsbtEditor.Core;
using MsbtEditor.Editors;
using MsbtEditor.Tests.Core;

namespace MsbtEditor.Tests.App;

/// <summary>
/// One file shown in two split groups: the left tab and its duplicate on the right; and files and
/// folders opened into the file list.
/// </summary>
public sealed class EditorTabsTests : IDisposable
{
    private readonly TempPathProvider _paths = new();
    private readonly IServiceScope _scope;
    private readonly AppStateService _appState;
    private readonly IEditorService _editors;
    private readonly FileData _file;
    private readonly MessageAnswers _prompts;

    public EditorTabsTests()
    {
        var services = AppStateTestServices.Create(_paths);
        services.AddScoped<IDialogStore, DialogStore>();
        services.AddScoped<IDialogService, DialogService>();
        services.AddSingleton(Fake<ISystemInteropService>.Create());
        services.AddSingleton(Fake<ITextEditorProvider>.Create());
        _scope = services.BuildServiceProvider().CreateScope();
        // AppStateService is built with ActivatorUtilities rather than resolved from the scope, so
        // the test holds this instance and disposes it itself in Dispose.
        _appState = ActivatorUtilities.CreateInstance<AppStateService>(_scope.ServiceProvider);
        _editors = _scope.ServiceProvider.GetRequiredService<IEditorService>();
        // Each message dialog raised through the store is answered No and added to Count, which
        // the tests read to see how many times the user was asked.
        _prompts = new MessageAnswers(_scope.ServiceProvider.GetRequiredService<IDialogStore>(), DialogButtons.No);
        // A one-byte virtual file, so no test tab needs anything on disk.
        _file = _scope.ServiceProvider.GetRequiredService<IFileDataFactory>().Create(new VirtualFileStorageProvider("a.bin", [1]));
    }

    [Fact]
    public async Task CloseFile_ClosesEveryViewOfTheFile_AskingOnce()
    {
        await OpenInTwoGroups();
        // Marking the file modified forces closing to ask. With two views open, a single prompt
        // shows the question is asked once for the file, not once per tab.
        _file.IsModified = true;

        await _appState.CloseFile(_file);

        Assert.Empty(_editors.GetAllUniqueTabs(_file));
        // Checks every child group, not just the active one, so the duplicate in the right group
        // must be gone too.
        Assert.Empty(_editors.RootNode.Children.SelectMany(node => node.Tabs?.Tabs ?? []));
        Assert.Equal(1, _prompts.Count);
    }

    [Fact]
    public async Task CloseAllFiles_RedrawsTheGrid_AsOneEmptyGroup()
    {
        await OpenInTwoGroups();
        var redrawn = false;
        // Subscribed after the setup, so only a change raised by CloseAllFiles sets the flag.
        _editors.RootNode.NodeChanged += (_, _) => redrawn = true;

        await _appState.CloseAllFiles();

        Assert.True(redrawn);
        // A single root child with no tabs: the two split groups collapse back into one empty
        // group.
        Assert.Empty(Assert.Single(_editors.RootNode.Children).Tabs!.Tabs);
    }

    [Fact]
    public async Task LoadTab_IntoAGroupThatIsNotActive_OpensThere()
    {
        await OpenInTwoGroups();
        // After the duplicate there are two groups and only one is active, so Single finds the
        // other; it would throw if the split had not happened.
        var other = _editors.RootNode.Children.Select(node => node.Tabs!).Single(group => group != _editors.ActiveTabGroup);

        await _editors.LoadTab(new Tab(_file, "tab-b"), other);

        Assert.Contains(other.Tabs, tab => tab.Id == "tab-b");
    }

    [Fact]
    public async Task LoadFolder_WhoseFileFailsToLoad_ShowsTheErrorAndLeavesTheFileList()
    {
        var folder = _paths.CreateTempDir().FullName;
        // The link's target is never created, so the entry shows up in the folder listing but
        // cannot be read, which makes its load fail.
        File.CreateSymbolicLink(Path.Combine(folder, "gone.msbt"), Path.Combine(folder, "missing.msbt"));

        await _appState.LoadFolder(folder);

        // The one prompt is the load error being shown; the failed file must not be added to the
        // list.
        Assert.Equal(1, _prompts.Count);
        Assert.Empty(_scope.ServiceProvider.GetRequiredService<IFileListService>().Files);
    }

    [Fact]
    public async Task LoadFiles_OfAFileAlreadyListed_KeepsTheListedOneSelected()
    {
        var path = Path.Combine(_paths.CreateTempDir().FullName, "a.bin");
        File.WriteAllBytes(path, [1]);
        var list = _scope.ServiceProvider.GetRequiredService<IFileListService>();
        await _appState.LoadFiles(path);
        var listed = Assert.Single(list.Files);

        // Loads the same path a second time while the first copy is still listed.
        await _appState.LoadFiles(path);

        // Assert.Same requires the first FileData instance to stay, rather than being replaced by
        // a new one for the same path.
        Assert.Same(listed, Assert.Single(list.Files));
        Assert.Same(listed, list.SelectedFile);
    }

    private async Task OpenInTwoGroups()
    {
        var tab = new Tab(_file, "tab-a");
        await _editors.LoadTab(tab, _editors.ActiveTabGroup);
        await _editors.DuplicateTab(tab, _editors.ActiveTabGroup, SplitDirection.Right);
        // Guards the precondition the callers rely on: the duplicate really opened a second group.
        Assert.Equal(2, _editors.RootNode.Children.Count);
    }

    public void Dispose()
    {
        _appState.Dispose();
        _scope.Dispose();
        _paths.Dispose();
    }

    /// <summary>
    /// A view of a file; its clone is another view under the same id, as a text editor's is.
    /// </summary>
    private sealed class Tab(FileData file, string id) : IEditorData
    {
        public string Id => id;
        public TypeWrapper<IEditorComponent> Editor => null!;
        public IEditorFactory EditorFactory => null!;
        public FileData File => file;
        /// <summary>
        /// Reads the shared file's flag, so every clone of a view reports the same modified state.
        /// </summary>
        public bool IsModified => file.IsModified;
        public bool IsReadOnly => false;
        public event EventHandler? Modified { add { } remove { } }
        public Task Reload() => Task.CompletedTask;
        public Task Save() => Task.CompletedTask;
        /// <summary>
        /// The clone keeps both the file and the id, so the duplicate in the right group is another
        /// "tab-a" view of the same FileData.
        /// </summary>
        public IEditorData Clone() => new Tab(file, id);
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }
}
