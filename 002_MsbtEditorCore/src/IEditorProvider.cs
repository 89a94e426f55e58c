namespace MsbtEditor.Core;

/// <summary>
/// Supplies editor factories per file type.
/// </summary>
public interface IEditorProvider
{
    /// <summary>
    /// Whether any factory handles files of type T.
    /// </summary>
    bool HasFactory<T>() where T : FileData;

    /// <summary>
    /// The factories that handle files of type T.
    /// </summary>
    IReadOnlyCollection<IEditorFactory> GetFactories<T>() where T : FileData;
}
