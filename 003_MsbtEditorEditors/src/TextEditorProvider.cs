using System.Text.Json;
using System.Text.Json.Serialization;
using BlazorMonaco.Editor;
using BlazorMonaco.Languages;
using Microsoft.JSInterop;
using MsbtEditor.Core;
using EditorGlobal = BlazorMonaco.Editor.Global;
using LanguagesGlobal = BlazorMonaco.Languages.Global;

namespace MsbtEditor.Editors;

/// <summary>
/// Keeps the registered text editors, one factory per option set, and hands each language to
/// Monaco on the page's JS runtime.
/// </summary>
internal sealed class TextEditorProvider : ITextEditorProvider
{
    /// <summary>
    /// Monaco reads the syntax and language configuration as camel-case JSON; unset members are
    /// left out.
    /// </summary>
    private static readonly JsonSerializerOptions SyntaxOptions = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    private readonly ListDictionary<Type, IEditorFactory> _factories = new();
    private readonly TextEditorModelCache _modelCache = new();
    private readonly IJsRuntimeProvider _runtimeProvider;
    /// <summary>
    /// Completes once Monaco has loaded in the page and the theme is defined; every language
    /// registration waits for it.
    /// </summary>
    private readonly Task _ready;

    public TextEditorProvider(IJsRuntimeProvider runtimeProvider)
    {
        _runtimeProvider = runtimeProvider;
        _ready = Prepare();
    }

    /// <inheritdoc />
    public bool HasFactory<T>() where T : FileData
    {
        return _factories.ContainsKey(typeof(T));
    }

    /// <inheritdoc />
    public IReadOnlyCollection<IEditorFactory> GetFactories<T>() where T : FileData
    {
        return _factories.GetValuesOrDefault(typeof(T));
    }

    /// <inheritdoc />
    public void Register<T>(TextEditorOptions<T> options) where T : FileData
    {
        _factories.Add(typeof(T), new TextEditorFactory<T>(options, _runtimeProvider, _modelCache, _ready));
        _ = RegisterLanguage(options);
    }

    /// <summary>
    /// Waits for Monaco to load, then defines the "msbt-editor" theme the text editor uses.
    /// </summary>
    private async Task Prepare()
    {
        var module = await _runtimeProvider.Runtime.InvokeAsync<IJSObjectReference>("import", "./_content/MsbtEditor.Editors/Components/TextEditor/TextEditor.razor.js");
        await module.InvokeVoidAsync("whenMonacoReady");
        await module.DisposeAsync();
        await EditorGlobal.DefineTheme(_runtimeProvider.Runtime, "msbt-editor", new StandaloneThemeData
        {
            Base = "vs-dark",
            Inherit = true,
            Rules = [],
            Colors = []
        });
    }

    /// <summary>
    /// Registers the language, its syntax, configuration, completion and hover with Monaco.
    /// </summary>
    private async Task RegisterLanguage(TextEditorOptions options)
    {
        await _ready;
        var runtime = _runtimeProvider.Runtime;
        var selector = new LanguageSelector(options.Language);
        await runtime.InvokeVoidAsync("monaco.languages.register", new { id = options.Language });

        if (options.TokenProvider is not null)
            await runtime.InvokeVoidAsync("monaco.languages.setMonarchTokensProvider", options.Language,
                JsonSerializer.SerializeToElement(options.TokenProvider, SyntaxOptions));

        if (options.LanguageConfiguration is not null)
            await runtime.InvokeVoidAsync("monaco.languages.setLanguageConfiguration", options.Language,
                JsonSerializer.SerializeToElement(options.LanguageConfiguration, SyntaxOptions));

        if (options.CompletionItemProvider is not null)
            await LanguagesGlobal.RegisterCompletionItemProvider(runtime, selector,
                new TextEditorCompletionItemProvider(options.CompletionItemProvider, _runtimeProvider, _modelCache));

        if (options.HoverProvider is not null)
            await LanguagesGlobal.RegisterHoverProviderAsync(runtime, selector,
                new TextEditorHoverProvider(options.HoverProvider, _runtimeProvider, _modelCache));
    }
}
