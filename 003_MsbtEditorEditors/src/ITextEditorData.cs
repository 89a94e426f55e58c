using BlazorMonaco.Editor;
using MsbtEditor.Core;

namespace MsbtEditor.Editors;

/// <summary>
/// Interface for text editor data.
/// </summary>
public interface ITextEditorData : IEditorData
{
    /// <summary>
    /// Gets/sets whether the content of the file has been modified.
    /// </summary>
    public bool IsModified { get; set; }

    /// <summary>
    /// Gets the language of this content.
    /// </summary>
    public string Language { get; }
    /// <summary>
    /// Gets the tab size of this content.
    /// </summary>
    public int TabSize { get; }

    /// <summary>
    /// Gets the text model for the content.
    /// </summary>
    public TextModel Model { get; }

    /// <summary>
    /// Gets/sets the current state of the editor.
    /// </summary>
    public object? State { get; set; }
    /// <summary>
    /// Gets/sets whether this is the first time the file has been opened.
    /// </summary>
    public bool FirstOpen { get; set; }

    /// <summary>
    /// Asynchronously exports the data as text.
    /// </summary>
    /// <returns>A <see cref="Task"/> which represents the data as text.</returns>
    public Task<string> ExportText();
    /// <summary>
    /// Asynchronously imports the data as text.
    /// </summary>
    /// <param name="content">the text content.</param>
    /// <returns>A <see cref="Task"/> which represents the import operation.</returns>
    public Task ImportText(string content);
}
