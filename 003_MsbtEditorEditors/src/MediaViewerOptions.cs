using MsbtEditor.Core;
using System;
using System.Threading.Tasks;

namespace MsbtEditor.Editors
{
    /// <summary>
    /// The options to construct a media viewer.
    /// </summary>
    public class MediaViewerOptions<T> where T : FileData
    {
        /// <summary>
        /// Gets the type of the media this viewer shows.
        /// </summary>
        public required MediaType Type { get; init; }

        /// <summary>
        /// Gets the method to resolve a temporary file path to be used in the media viewer.
        /// </summary>
        public required Func<T, Task<string>> Factory { get; init; }
    }
}
