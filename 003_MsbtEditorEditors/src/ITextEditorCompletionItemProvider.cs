namespace MsbtEditor.Editors;

/// <summary>
/// Interface for completion item providers.
/// </summary>
public interface ITextEditorCompletionItemProvider
{
    /// <summary>
    /// Gets the trigger characters for this provider.
    /// </summary>
    public IEnumerable<string> TriggerCharacters { get; }

    /// <summary>
    /// Asynchronously provides a collection of <see cref="TextEditorCompletionItem"/>s given the provided <paramref name="context"/>.
    /// </summary>
    /// <param name="context">the completion context.</param>
    /// <returns>A <see cref="Task"/> which represents the collection of completion items.</returns>
    public Task<IEnumerable<TextEditorCompletionItem>> ProvideItems(TextEditorCompletionContext context);
}
