using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.Core;
using System;
using System.Threading.Tasks;

namespace MsbtEditor.Editors
{
    /// <summary>
    /// A media viewer factory.
    /// </summary>
    /// <typeparam name="T">The type of file of this viewer.</typeparam>
    /// <param name="options">The options to construct this viewer.</param>
    internal sealed class MediaViewerFactory<T>(MediaViewerOptions<T> options) : IEditorFactory 
        where T : FileData
    {
        /// <inheritdoc />
        public string Name { get; } = $"{options.Type} Viewer";

        /// <inheritdoc />
        public async Task<IEditorData> CreateEditor(FileData file)
        {
            // An exact type match is required, so a subclass of T is refused here even though the
            // cast below would accept it.
            if (file.GetType() != typeof(T))
                throw new InvalidCastException("Cannot create " + Name + " for this file type.");

            var castedFile         = (T)file;
            // The loader runs once before the data exists, so a failure here throws out of
            // CreateEditor and no viewer is created.
            var tempFile           = await options.Factory(castedFile);
            return new MediaViewerData<T>(
                castedFile,
                options.Factory,
                options.Type,
                tempFile,
                this
            );
        }
    }
}
