/*
 * Tests the text editor provider built by AddEditors against a fake JS runtime that records each
 * interop call. Registrations are grouped by file type, pass their language setup to Monaco as
 * JSON, and open editors whose read-only state and shared text models the tests check.
 * RecordingJsRuntime answers model creation with fresh ids, and it can hold back the Monaco-ready
 * call so that the tests can see what waits for it.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using BlazorMonaco.Editor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Tests.Editors;

public sealed class TextEditorProviderTests
{
    /// <summary>
    /// Each test gets its own recorder and provider, so the recorded calls start empty.
    /// </summary>
    private readonly RecordingJsRuntime _js = new();
    private readonly ITextEditorProvider _provider;

    public TextEditorProviderTests()
    {
        _provider = Provider(_js);
    }

    [Fact]
    public void EachRegistrationAddsAFactoryForItsTypeAndTheFirstIsTheDefault()
    {
        _provider.Register(Options<TextFile>("YAML", "yaml"));
        _provider.Register(Options<TextFile>("JSON", "json"));
        _provider.Register(Options<OtherFile>("MSBT", "msbt"));

        Assert.True(_provider.HasFactory<TextFile>());
        // Factory names come from the display name as "Text Editor (name)", listed in the order
        // they were registered.
        Assert.Equal(["Text Editor (YAML)", "Text Editor (JSON)"], _provider.GetFactories<TextFile>().Select(f => f.Name));
        Assert.Single(_provider.GetFactories<OtherFile>());
        // Registrations for subclasses do not count for their base type.
        Assert.False(_provider.HasFactory<FileData>());
        Assert.Empty(_provider.GetFactories<FileData>());
    }

    [Fact]
    public void RegisterHandsTheLanguageAndItsSyntaxToMonaco()
    {
        _provider.Register(new TextEditorOptions<TextFile>
        {
            Language = "msbt",
            Factory = _ => new Content(false),
            LanguageConfiguration = new TextEditorLanguageConfiguration { AutoClosingPairs = [new("{{", "}}")] },
            TokenProvider = new TextEditorTokenProvider
            {
                DefaultToken = string.Empty,
                IgnoreCase = true,
                Tokenizer = new()
                {
                    ["root"] =
                    [
                        new TextEditorTokenMatch(regex: "^%%%$", tokens: ["delimiter", "@header"]),
                        new TextEditorTokenMatch(@"(\{\{)(\w*)", "delimiter", new TextEditorTokenType("keyword", "@tag"))
                    ]
                },
                Brackets = [new("{{", "}}", "delimiter.curly")]
            }
        });

        // Monaco is given the language, then its tokenizer, then its configuration, in that order.
        Assert.Equal(["monaco.languages.register", "monaco.languages.setMonarchTokensProvider", "monaco.languages.setLanguageConfiguration"],
            _js.Calls.Select(c => c.Identifier).Where(i => i.StartsWith("monaco.languages.")));
        // A match built with the regex and tokens named comes out as one flat array; one with a
        // TextEditorTokenType comes out as the regex followed by an array, where the typed token
        // becomes an object with token and next.
        Assert.Equal("""{"defaultToken":"","ignoreCase":true,"tokenizer":{"root":[["^%%%$","delimiter","@header"],["(\\{\\{)(\\w*)",["delimiter",{"token":"keyword","next":"@tag"}]]]},"brackets":[["{{","}}","delimiter.curly"]]}""",
            Argument("monaco.languages.setMonarchTokensProvider"));
        Assert.Equal("""{"autoClosingPairs":[{"open":"{{","close":"}}"}]}""", Argument("monaco.languages.setLanguageConfiguration"));
    }

    /// <summary>
    /// The editor is read-only when either the file or the content is; it is writable only when
    /// both are not.
    /// </summary>
    [Theory]
    [InlineData(false, false, false)]
    [InlineData(true, false, true)]
    [InlineData(false, true, true)]
    public async Task EditorIsReadOnlyWhenTheFileOrTheContentIs(bool fileReadOnly, bool contentReadOnly, bool expected)
    {
        _provider.Register(Options<TextFile>("Text", "plaintext", contentReadOnly));

        var data = await _provider.GetFactories<TextFile>().First().CreateEditor(new TextFile(fileReadOnly));

        Assert.Equal(expected, data.IsReadOnly);
    }

    /// <summary>
    /// A start-up file opens as soon as the window's circuit starts, while Monaco may still be loading in the page.
    /// </summary>
    [Fact]
    public async Task AFileOpenedAtStart_GetsItsTextModelOnlyOnceMonacoHasLoaded()
    {
        // Continuations run asynchronously, so SetResult does not run the editor's remaining work
        // on the test thread.
        var monacoReady = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var js = new RecordingJsRuntime(monacoReady.Task);
        var provider = Provider(js);
        provider.Register(Options<TextFile>("Text", "plaintext"));

        // The task is not awaited, so the test can watch the calls while the editor waits for
        // Monaco.
        var editor = provider.GetFactories<TextFile>().First().CreateEditor(new TextFile());
        // This gives the editor time to create a model too early; none may appear.
        await Task.Delay(100);
        Assert.DoesNotContain(js.Calls, call => call.Identifier.Contains("createModel"));

        monacoReady.SetResult();
        // WaitAsync bounds the wait, so a hang fails the test instead of stalling it.
        await editor.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Contains(js.Calls, call => call.Identifier.Contains("createModel"));
    }

    [Fact]
    public async Task ASecondViewSharesTheModel_AndOnceBothAreClosedTheNextOpenGetsAFreshModel()
    {
        _provider.Register(Options<TextFile>("Text", "plaintext"));
        var factory = _provider.GetFactories<TextFile>().First();
        var file = new TextFile();

        var first = (ITextEditorData)await factory.CreateEditor(file);
        var second = (ITextEditorData)await factory.CreateEditor(file);
        // Both views of one file share one model.
        Assert.Same(first.Model, second.Model);
        await first.DisposeAsync();
        await second.DisposeAsync();
        var third = (ITextEditorData)await factory.CreateEditor(file);

        // Each created model gets a new Guid id from the recorder, so a different id shows that a
        // new model was created after both views were closed.
        Assert.NotEqual(first.Model.Id, third.Model.Id);
    }

    [Fact]
    public async Task AfterAFailedReload_ASecondViewIsReadOnly_AndNeitherSavesTheErrorText()
    {
        // Both views share one content object, so setting Fails also affects the second open.
        var content = new Content(false);
        _provider.Register(new TextEditorOptions<TextFile> { DisplayName = "Text", Language = "plaintext", Factory = _ => content });
        var factory = _provider.GetFactories<TextFile>().First();
        var file = new TextFile();
        var first = await factory.CreateEditor(file);
        content.Fails = true;
        // The load error from the content reaches the caller of Reload.
        await Assert.ThrowsAsync<IOException>(first.Reload);

        var second = await factory.CreateEditor(file);

        Assert.True(second.IsReadOnly);
        // The first view refuses to save once its text came from a failed load.
        await Assert.ThrowsAsync<InvalidOperationException>(first.Save);
    }

    /// <summary>
    /// This builds the same container for every test, with the recorder as the JS runtime provider.
    /// </summary>
    private static ITextEditorProvider Provider(RecordingJsRuntime js) => new ServiceCollection()
        .AddEditors()
        .AddSingleton<IJsRuntimeProvider>(js)
        .BuildServiceProvider()
        .GetRequiredService<ITextEditorProvider>();

    /// <summary>
    /// This reads the second argument of the single call to the identifier, which the provider
    /// passes as a JsonElement, as raw JSON.
    /// </summary>
    private string Argument(string identifier) => ((JsonElement)_js.Calls.Single(c => c.Identifier == identifier).Args![1]!).GetRawText();

    private static TextEditorOptions<T> Options<T>(string name, string language, bool readOnly = false) where T : FileData => new()
    {
        DisplayName = name,
        Language = language,
        Factory = _ => new Content(readOnly)
    };

    private class TextFile(bool readOnly = false) : FileData(new FileStorageProvider("a.txt"))
    {
        public override bool IsReadOnly => readOnly;
    }

    private sealed class OtherFile() : FileData(new FileStorageProvider("b.msbt"));

    private sealed class Content(bool readOnly) : ITextEditorContent
    {
        public bool IsReadOnly => readOnly;
        public bool Fails { get; set; }
        /// <summary>
        /// The throw happens when Load is called, not in a returned task.
        /// </summary>
        public Task<string> Load() => Fails ? throw new IOException("broken") : Task.FromResult("text");
        public Task Save(string content) => Task.CompletedTask;
    }

    /// <summary>
    /// Records every call, its own module's included; a created model gets a fresh id. The page's "whenMonacoReady"
    /// waits for the given task, if any.
    /// </summary>
    private sealed class RecordingJsRuntime(Task? monacoReady = null) : IJSRuntime, IJSObjectReference, IJsRuntimeProvider
    {
        /// <summary>
        /// A concurrent queue allows calls to be recorded from whatever thread the provider
        /// continues on.
        /// </summary>
        public ConcurrentQueue<(string Identifier, object?[]? Args)> Calls { get; } = new();
        public IJSRuntime Runtime => this;

        public async ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args)
        {
            Calls.Enqueue((identifier, args));
            // Only whenMonacoReady waits, and only when a task was given; all other calls answer
            // at once.
            if (identifier == "whenMonacoReady" && monacoReady is not null)
                await monacoReady;
            // Asking for a TextModel gets one with a fresh id, and asking for a module reference
            // gets the recorder itself, so calls made on the module are recorded in the same
            // queue; any other type gets its default.
            object? result = typeof(TValue) == typeof(TextModel) ? new TextModel { Id = Guid.NewGuid().ToString() }
                : typeof(TValue) == typeof(IJSObjectReference) ? this : default(TValue);
            return (TValue)result!;
        }

        /// <summary>
        /// The cancellation token is ignored.
        /// </summary>
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
            => InvokeAsync<TValue>(identifier, args);

        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }
}
