using MsbtEditor.Core;

namespace MsbtEditor.Editors;

internal sealed partial class MediaViewerData<T>
{
    /// <summary>
    /// Creates the data of a media viewer. The id comes from the source path, so clones share it.
    /// </summary>
    public MediaViewerData(T file, Func<T, Task<string>> loadFile, MediaType type, string sourcePath, IEditorFactory editorFactory)
    {
        _file = file;
        _loadFile = loadFile;
        Type = type;
        SourcePath = sourcePath;
        EditorFactory = editorFactory;
        Id = "media-viewer-" + sourcePath;
        Editor = TypeWrapper<IEditorComponent>.From<Components.MediaViewer.MediaViewer>();
    }
}
