using MsbtEditor.Core;

namespace MsbtEditor.Editors;

/// <summary>
/// Interface for media viewer providers.
/// </summary>
public interface IMediaViewerProvider : IEditorProvider
{
    /// <summary>
    /// Registers a media viewer with the specified <paramref name="options"/>.
    /// </summary>
    /// <typeparam name="T">the file type of this viewer.</typeparam>
    /// <param name="options">the viewer options.</param>
    public void Register<T>(MediaViewerOptions<T> options) where T : FileData;
}
