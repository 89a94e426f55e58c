namespace MsbtEditor.Editors;

/// <summary>
/// Enum for the supported media types.
/// </summary>
public enum MediaType
{
    /// <summary>
    /// Represents an image file.
    /// </summary>
    Image,
    /// <summary>
    /// Represents a video file.
    /// </summary>
    Video,
    /// <summary>
    /// Represents an audio file.
    /// </summary>
    Audio
}
