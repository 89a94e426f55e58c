using MsbtEditor.Core;

namespace MsbtEditor.Editors;

/// <summary>
/// Interface for media viewer data.
/// </summary>
public interface IMediaViewerData : IEditorData
{
    /// <summary>
    /// Gets the media type of this data.
    /// </summary>
    public MediaType Type { get; }
    /// <summary>
    /// Gets the source path of the data.
    /// </summary>
    public string SourcePath { get; }
}
