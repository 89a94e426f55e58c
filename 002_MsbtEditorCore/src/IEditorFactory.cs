namespace MsbtEditor.Core;

/// <summary>
/// Creates editor data of one kind for a file.
/// </summary>
public interface IEditorFactory
{
    /// <summary>
    /// Name shown when choosing an editor.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Creates the editor data for the file.
    /// </summary>
    Task<IEditorData> CreateEditor(FileData file);
}
