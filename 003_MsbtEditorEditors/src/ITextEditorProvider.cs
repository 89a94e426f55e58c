using MsbtEditor.Core;

namespace MsbtEditor.Editors;

/// <summary>
/// Interface for text editor providers.
/// </summary>
public interface ITextEditorProvider : IEditorProvider
{
    /// <summary>
    /// Registers an editor with the specified <paramref name="options"/>.
    /// </summary>
    /// <typeparam name="T">the file type of this editor.</typeparam>
    /// <param name="options">the editor options.</param>
    public void Register<T>(TextEditorOptions<T> options) where T : FileData;
}
