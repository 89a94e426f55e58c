/*
 * Configures a text editor for one language: display name, required language id, tab size
 * defaulting to 4, and optional syntax, completion and hover providers; the generic subclass adds
 * a Factory that turns a specific FileData type into editor content.
 */
using MsbtEditor.Core;

namespace MsbtEditor.Editors;

public class TextEditorOptions<T> : TextEditorOptions
    where T : FileData
{
    public required Func<T, ITextEditorContent> Factory { get; init; }
}

public class TextEditorOptions
{
    public string DisplayName { get; init; } = string.Empty;
    public required string Language { get; init; }
    public TextEditorLanguageConfiguration? LanguageConfiguration { get; init; }
    public int TabSize { get; init; } = 4;
    public TextEditorTokenProvider? TokenProvider { get; init; }
    public ITextEditorCompletionItemProvider? CompletionItemProvider { get; init; }
    public ITextEditorHoverProvider? HoverProvider { get; init; }
}
