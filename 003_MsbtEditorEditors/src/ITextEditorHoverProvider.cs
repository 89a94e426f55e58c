namespace MsbtEditor.Editors;

/// <summary>
/// Interface for hover providers.
/// </summary>
public interface ITextEditorHoverProvider
{
    /// <summary>
    /// Asynchronously provides a collection of tooltip strings given the provided <paramref name="context"/>.
    /// </summary>
    /// <param name="context">the hover context.</param>
    /// <returns>A <see cref="Task"/> which represents the collection of tooltip strings.</returns>
    public Task<IEnumerable<string>> ProvideText(TextEditorHoverContext context);
}
