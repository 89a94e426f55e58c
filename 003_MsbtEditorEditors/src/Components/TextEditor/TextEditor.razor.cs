/*
 * Hosts a Monaco editor over the current ITextEditorData and keeps its model, options and view
 * state in step with the bound data and the editor settings. Content can only be applied once the
 * editor has initialised and the JS module has loaded. OnEditorInit and OnAfterRenderAsync both
 * call UpdateContent, so whichever finishes second does the work. When new data arrives, the
 * outgoing data's view state is saved into its State before the new model is set and its own State
 * is restored.
 */
using BlazorMonaco;
using BlazorMonaco.Editor;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MsbtEditor.Core;

namespace MsbtEditor.Editors.Components.TextEditor;

public partial class TextEditor : IEditorComponent, IAsyncDisposable
{
    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;
    [Inject]
    private ISettingsProvider<TextEditorSettings> EditorSettings { get; set; } = null!;
    [Inject]
    private IAppStateService AppStateService { get; set; } = null!;
    [Parameter, EditorRequired]
    public IEditorData EditorData { get; set; } = null!;

    private StandaloneCodeEditor _editor = null!;
    private ITextEditorData? _data;
    private IJSObjectReference? _jsModule;
    private bool _initialized;

    protected override void OnInitialized()
    {
        _data = EditorData as ITextEditorData;

        EditorSettings.SettingsChanged += OnSettingsChanged;
    }

    protected override async Task OnParametersSetAsync()
    {
        // This is a reference comparison. On the first pass OnInitialized has already cached this
        // same object, so nothing is saved or pushed here, and the init path handles content
        // instead.
        if (_data == EditorData)
            return;

        // This must run before _data is replaced, so the current view state is stored on the
        // outgoing data. Reversing the order would write the old file's view into the new file's
        // State.
        await UpdateEditorData();
        _data = EditorData as ITextEditorData;

        await UpdateContent();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
            return;

        _jsModule = await JsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/MsbtEditor.Editors/Components/TextEditor/TextEditor.razor.js");
        // The editor may have initialised while the module was loading; its UpdateContent then
        // returned early and runs here instead.
        await UpdateContent();
    }

    public async Task Focus()
    {
        // If the text area or a widget such as the find box already has focus, focus is left there
        // rather than pulled back to the text.
        var textFocus = await _editor.HasTextFocus();
        if (!textFocus)
            textFocus = await _editor.HasWidgetFocus();

        if (textFocus)
            return;

        await _editor!.Focus();
    }

    private async Task UpdateEditorData()
    {
        if (!_initialized || _data is not { } data || _jsModule is null)
            return;

        data.State = await _jsModule.InvokeAsync<object>("saveViewState", _editor!.Id);
    }

    /// <summary>
    /// Only whitespace rendering, word wrap and tokenization line length come from settings, and
    /// OnSettingsChanged reapplies those same three later.
    /// </summary>
    private StandaloneEditorConstructionOptions GetOptions(StandaloneCodeEditor editor) => new StandaloneEditorConstructionOptions()
    {
        Theme = "msbt-editor",
        AutomaticLayout = true,
        DetectIndentation = false,
        InsertSpaces = true,
        UseTabStops = true,

        RoundedSelection = true,
        CopyWithSyntaxHighlighting = false,

        FormatOnPaste = true,

        WordWrap = EditorSettings.CurrentValue.WordWrap ? "on" : "off",
        WrappingIndent = "indent",

        RenderWhitespace = EditorSettings.CurrentValue.ShowWhitespace ? "all" : "selection",
        RenderControlCharacters = true,
        SmoothScrolling = true,

        StickyScroll = new()
        {
            Enabled = true,
            DefaultModel = "outlineModel"
        },

        LargeFileOptimizations = true,
        UseShadowDOM = false,
        UnicodeHighlight = new()
        {
            NonBasicASCII = false,
            InvisibleCharacters = true,
            AmbiguousCharacters = false
        },
        MaxTokenizationLineLength = EditorSettings.CurrentValue.MaxTokenizationLineLength,

        AutoClosingBrackets = "always",
        Suggest = new()
        {
            InsertMode = "insert",
            MatchOnWordStartOnly = false,
            Preview = true,
            PreviewModel = "subwordSmart",
            SelectionMode = "always",
            SnippetsPreventQuickSuggestions = false,
            ShowWords = false
        },
        SuggestSelection = "recentlyUsed",
        WordBasedSuggestions = false,
        WordBasedSuggestionsOnlySameLanguage = true
    };

    private async Task OnEditorInit()
    {
        _initialized = true;

        // Ctrl/Cmd+S and the context menu entry save whatever _data holds when the action runs,
        // because the lambda reads the field at run time.
        await _editor.AddAction(new()
        {
            Id = "save-changes",
            Label = "Save Changes",
            ContextMenuOrder = 0,
            ContextMenuGroupId = "9_cutcopypaste",
            Keybindings = [(int)KeyMod.CtrlCmd | (int)KeyCode.KeyS],
            Run = editor =>
            {
                if (_data is not { } data)
                    return;

                AppStateService.SaveEditorData(data);
            }
        });

        await UpdateContent();
    }

    private void OnContentChanged(ModelContentChangedEvent args)
    {
        if (_data is not { } data)
            return;

        // Flush events, where the model's whole content is replaced, clear the flag. Any other
        // content change marks the data as modified.
        data.IsModified = !args.IsFlush;
    }

    private async Task UpdateContent()
    {
        if (!_initialized || _data is not { } data || _jsModule is null)
            return;

        await _editor.SetModel(data.Model);
        await _editor.UpdateOptions(new()
        {
            TabSize = data.TabSize,
            ReadOnly = data.IsReadOnly
        });

        // Fold-all runs only on a file's first open and before the saved view state is restored.
        // FirstOpen is cleared at the end, so reopening the file later keeps its folds as they
        // were left.
        if (EditorSettings.CurrentValue.AutoCollapseOnFileOpen && data.FirstOpen)
            await _jsModule.InvokeVoidAsync("foldAll", _editor.Id);

        if (data.State is not null)
            await _jsModule.InvokeVoidAsync("restoreViewState", _editor!.Id, data.State);

        await _jsModule.InvokeVoidAsync("toggleWidgets", _editor!.Id, EditorSettings.CurrentValue.ShowNewLines);
        data.FirstOpen = false;
    }

    /// <summary>
    /// Reapplies only the settings-dependent options and the newline widgets, while
    /// AutoCollapseOnFileOpen takes effect on the next content update. The empty catch keeps
    /// exceptions inside this async void handler.
    /// </summary>
    private async void OnSettingsChanged(object? sender, EventArgs args)
    {
        try
        {
            if (!_initialized)
                return;

            await _editor.UpdateOptions(new()
            {
                RenderWhitespace = EditorSettings.CurrentValue.ShowWhitespace ? "all" : "selection",
                WordWrap = EditorSettings.CurrentValue.WordWrap ? "on" : "off",
                MaxTokenizationLineLength = EditorSettings.CurrentValue.MaxTokenizationLineLength
            });

            if (_jsModule is not null)
                await _jsModule.InvokeVoidAsync("toggleWidgets", _editor!.Id, EditorSettings.CurrentValue.ShowNewLines);
        }
        catch { }
    }

    public async ValueTask DisposeAsync()
    {
        EditorSettings.SettingsChanged -= OnSettingsChanged;

        // The view state is saved before the editor is disposed, while it can still be read.
        await UpdateEditorData();
        await _editor.DisposeEditor();

        await _jsModule.TryDisposeAsync();
    }
}
