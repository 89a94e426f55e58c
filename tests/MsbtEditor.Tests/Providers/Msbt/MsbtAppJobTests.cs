/*
 * These tests run MSBT files through AppStateService with real DI services: closing, saving,
 * reverting and exporting or importing text, plus the glossary toggle. The constructor writes two
 * sample files into a temporary folder and builds one service scope. AnsweringDialogs records each
 * dialog message and returns preset answers and paths. MonacoRuntime keeps editor model text in a
 * dictionary, so OpenAndEdit can change a tab's text the way typing would, and StoredText reads
 * the first message back from disk after a save.
 */
using System.Reflection;
using BlazorMonaco.Editor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using MsbtEditor.App;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Dialogs;
using MsbtEditor.Editors;
using MsbtEditor.Providers;
using MsbtEditor.Tests.App;
using MsbtEditor.Tests.Core;

namespace MsbtEditor.Tests.Providers.Msbt;

public sealed class MsbtAppJobTests : IDisposable
{
    private readonly TempPathProvider _paths = new();
    private readonly string _folder;
    private readonly IServiceScope _scope;
    private readonly AnsweringDialogs _dialogs;
    private readonly AppStateService _app;

    public MsbtAppJobTests()
    {
        // Both sample files are written into this folder, and LoadFolder and LoadFiles read from
        // it.
        _folder = _paths.CreateTempDir().FullName;
        var services = AppStateTestServices.Create(_paths);
        // Editor models are created and read through this runtime, so tab text can be changed
        // without a browser.
        services.AddSingleton<IJsRuntimeProvider>(new MonacoRuntime());
        services.AddEditors();
        services.AddScoped<IFileIconProvider, FileIconProvider>();
        services.AddSingleton<IGameConfigProvider<MsbtConfig>>(new FixedConfigProvider<MsbtConfig>(MsbtTestFiles.Config()));
        services.AddProvider<MsbtFileDataProvider>();
        // DispatchProxy.Create returns an object of a generated type that derives from
        // AnsweringDialogs and implements IDialogService, which the cast through object relies on;
        // the same instance is registered below, so its answers and recorded messages are the ones
        // the app uses.
        _dialogs = (AnsweringDialogs)(object)DispatchProxy.Create<IDialogService, AnsweringDialogs>();
        services.AddSingleton((IDialogService)(object)_dialogs);
        _scope = services.BuildServiceProvider().CreateScope();
        // AppStateService is built from the scope's provider, so it gets the same scoped services
        // that Service<T> returns.
        _app = ActivatorUtilities.CreateInstance<AppStateService>(_scope.ServiceProvider);
        File.WriteAllBytes(Path.Combine(_folder, "a.msbt"), MsbtTestFiles.Write(MsbtTestFiles.Sample()));
        // The SaveAll test checks that b.msbt stays big-endian after the save.
        File.WriteAllBytes(Path.Combine(_folder, "b.msbt"), MsbtTestFiles.Write(MsbtTestFiles.Sample(true)));
    }

    [Fact]
    public async Task CloseModifiedTab_AsksToSave_AndSavesOnYes()
    {
        var tab = await OpenAndEdit("a.msbt", "world", "there");

        // Answer defaults to Yes, so the prompt to save before closing is accepted.
        await _app.CloseTab(tab, Service<IEditorService>().ActiveTabGroup);

        Assert.Equal(["You have unsaved changes. Save file before closing?"], _dialogs.Messages);
        Assert.Contains("there", StoredText("a.msbt"));
    }

    [Fact]
    public async Task SaveAll_SavesBothModifiedFiles()
    {
        await OpenAndEdit("a.msbt", "world", "there");
        await OpenAndEdit("b.msbt", "Hello", "Howdy");

        Assert.True(await _app.SaveAllFiles());

        Assert.Contains("there", StoredText("a.msbt"));
        Assert.Contains("Howdy", StoredText("b.msbt"));
        // The file's byte order must survive the save, not only its text.
        Assert.True(MsbtTestFiles.Read(File.ReadAllBytes(Path.Combine(_folder, "b.msbt"))).BigEndian);
    }

    [Fact]
    public async Task RevertChanges_AsksAndRestoresText()
    {
        var tab = await OpenAndEdit("a.msbt", "world", "there");
        // The revert prompt is confirmed with Ok rather than the default Yes.
        _dialogs.Answer = DialogButtons.Ok;

        Assert.True(await _app.RevertChanges(tab.File));

        Assert.Equal(["Are you sure you want to revert changes on \"a.msbt\"?"], _dialogs.Messages);
        // The model text is read back through MonacoRuntime, which holds the reverted value.
        Assert.Contains("world", await tab.Model.GetValue(EndOfLinePreference.LF, false));
        Assert.False(tab.File.IsModified);
    }

    [Fact]
    public async Task SaveInvalidBool_ShowsErrorAndKeepsFile()
    {
        var before = File.ReadAllBytes(Path.Combine(_folder, "a.msbt"));
        var tab = await OpenAndEdit("a.msbt", "flag: true", "flag: maybe");

        // A save that fails validation returns false and reports the error in a dialog instead of
        // throwing.
        Assert.False(await _app.SaveFile(tab.File));

        Assert.Equal(["Failed to save \"a.msbt\": \"maybe\" is not a valid boolean attribute value for \"flag\"."], _dialogs.Messages);
        Assert.Equal(before, File.ReadAllBytes(Path.Combine(_folder, "a.msbt")));
    }

    [Fact]
    public async Task ExportTextThenImportText_OfOneFile_ReplacesItsContent()
    {
        // Replacing "world" with "world" changes nothing; the call only opens the tab.
        var tab = await OpenAndEdit("a.msbt", "world", "world");
        // The same path answers both the save dialog used by export and the open dialog used by
        // import, so import reads the file just edited.
        _dialogs.Path = Path.Combine(_folder, "a.txt");
        await _app.ExportTextFile(tab.File);
        File.WriteAllText(_dialogs.Path, File.ReadAllText(_dialogs.Path).Replace("world", "there"));

        await _app.ImportTextFile(tab.File);
        await _app.SaveFile(tab.File);

        Assert.Empty(_dialogs.Messages);
        Assert.Contains("there", StoredText("a.msbt"));
    }

    [Fact]
    public async Task ExportContentTextThenImport_OfFolder_ReplacesEachFile()
    {
        await _app.LoadFolder(_folder);
        var folder = Assert.IsType<FolderFileData>(Service<IFileListService>().Files.Single());
        _dialogs.Path = _paths.CreateTempDir().FullName;
        await _app.ExportTextFolder(folder);
        foreach (var name in new[] { "a.msbt.txt", "b.msbt.txt" })
            File.WriteAllText(Path.Combine(_dialogs.Path, name), File.ReadAllText(Path.Combine(_dialogs.Path, name)).Replace("world", name));

        // Import reads the files back from the same folder, since _dialogs.Path is unchanged.
        await _app.ImportTextFolder(folder);
        await _app.SaveFile(folder);

        Assert.Empty(_dialogs.Messages);
        Assert.Contains("a.msbt.txt", StoredText("a.msbt"));
        Assert.Contains("b.msbt.txt", StoredText("b.msbt"));
    }

    [Fact]
    public async Task ViewToggleTagGlossary_ShowsAndHidesTheRightPanel()
    {
        // The "glossary" group of the View header actions holds exactly one action, and clicking
        // it twice should show and then hide the panel.
        var toggle = Service<IHeaderViewContextActionProvider>().GetActions()["glossary"].Actions.Single();

        await toggle.OnClick!();
        var shown = Service<ILayoutManager>().RightPanelVisible;
        await toggle.OnClick!();

        Assert.Equal("Toggle Tag Glossary", toggle.Label);
        Assert.True(shown);
        Assert.False(Service<ILayoutManager>().RightPanelVisible);
    }

    public void Dispose()
    {
        // The scope is disposed before the paths, so services are released before their temporary
        // files.
        _scope.Dispose();
        _paths.Dispose();
    }

    /// <summary>
    /// Resolving from the scope returns the same scoped instances that AppStateService was built
    /// with.
    /// </summary>
    private T Service<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Opens the file in a text editor tab and replaces text in it as a user would type.
    /// </summary>
    private async Task<ITextEditorData> OpenAndEdit(string name, string oldText, string newText)
    {
        await _app.LoadFiles(Path.Combine(_folder, name));
        var file = Service<IFileListService>().Files.Single(f => f.Name == name);
        // LoadEditorData makes the new tab active, and the line below relies on that.
        Assert.True(await _app.LoadEditorData(file));
        var tab = (ITextEditorData)Service<IEditorService>().ActiveTab!;
        // SetValue and GetValue go to MonacoRuntime, which keeps the text per model id.
        await tab.Model.SetValue((await tab.Model.GetValue(EndOfLinePreference.LF, false)).Replace(oldText, newText));
        // The modified flag is set by hand so that close, save and revert treat the tab as
        // changed.
        tab.IsModified = true;
        return tab;
    }

    /// <summary>
    /// The message text of the first message as stored on disk.
    /// </summary>
    private string StoredText(string name) => MsbtTestFiles.Read(File.ReadAllBytes(Path.Combine(_folder, name))).Messages[0].Text;

    /// <summary>
    /// Answers message dialogs with <see cref="Answer"/> and file and folder pickers with <see cref="Path"/>.
    /// </summary>
    public class AnsweringDialogs : DispatchProxy
    {
        public List<string> Messages { get; } = [];

        public DialogButtons Answer { get; set; } = DialogButtons.Yes;

        public string? Path { get; set; }

        /// <summary>
        /// Calls are told apart by method name only, and any method not listed returns null.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            switch (method!.Name)
            {
                case "ShowDialog":
                    // The message text is taken from the dialog parameters under the
                    // MessageDialog.Message key.
                    Messages.Add((string)((DialogParameters)args![0]!)[nameof(MessageDialog.Message)]);
                    return Task.FromResult(Answer);
                case "ShowOpenFileDialog":
                    // The open-file dialog returns a one-element array holding Path.
                    return Task.FromResult<string[]?>([Path!]);
                case "ShowSaveFileDialog":
                case "ShowOpenFolderDialog":
                    return Task.FromResult(Path);
            }
            return null;
        }
    }

    /// <summary>
    /// Keeps the text of the editor models that the Monaco script would hold.
    /// </summary>
    private sealed class MonacoRuntime : IJsRuntimeProvider, IJSRuntime, IJSObjectReference
    {
        /// <summary>
        /// Model text is stored by the model id, which is also the model URI here.
        /// </summary>
        private readonly Dictionary<string, string> _models = [];

        public IJSRuntime Runtime => this;

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args)
        {
            switch (identifier)
            {
                case "import":
                    // The module import returns this object, so calls on the imported module come
                    // back to this method.
                    return ValueTask.FromResult((TValue)(object)this);
                case "blazorMonaco.editor.createModel":
                    // createModel receives the initial text at index 0 and the URI at index 2;
                    // using the URI as the id lets later setValue and getValue calls find the same
                    // entry.
                    _models[(string)args![2]!] = (string)args[0]!;
                    return ValueTask.FromResult((TValue)(object)new TextModel { Id = (string)args[2]!, Uri = (string)args[2]! });
                case "blazorMonaco.editor.model.setValue":
                    _models[(string)args![0]!] = (string)args[1]!;
                    break;
                case "blazorMonaco.editor.model.getValue":
                    return ValueTask.FromResult((TValue)(object)_models[(string)args![0]!]);
            }
            // Any other call, and setValue after it stores the text, returns the default value.
            return ValueTask.FromResult(default(TValue)!);
        }

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
            => InvokeAsync<TValue>(identifier, args);

        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }
}
