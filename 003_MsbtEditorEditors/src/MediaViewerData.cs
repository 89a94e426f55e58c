using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.Core;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
// ReSharper disable All

namespace MsbtEditor.Editors
{
    /// <summary>
    /// The provided data of a media viewer.
    /// </summary>
    /// <typeparam name="T">The type of file of this editor.</typeparam>
    internal sealed partial class MediaViewerData<T> : IMediaViewerData where T : FileData
    {
        /// <summary>
        /// The file is the argument handed back to the loader on every reload, so a clone shares it
        /// rather than copying it.
        /// </summary>
        private T                            _file;
        private Func<T, Task<string>>        _loadFile;

        /// <inheritdoc />
        public string Id { get; }

        /// <inheritdoc />
        public TypeWrapper<IEditorComponent> Editor { get; }

        /// <inheritdoc />
        public IEditorFactory EditorFactory { get; }

        /// <inheritdoc />
        public FileData File => _file;

        /// <inheritdoc />
        public bool IsModified => false;

        /// <inheritdoc />
        public bool IsReadOnly => true;

        /// <inheritdoc />
        public event EventHandler? Modified { add { } remove { } }

        /// <inheritdoc />
        public async Task Reload()
        {
            // Reload asks the loader for a fresh path, which may differ from the one given at
            // creation; the viewer reads this property for its source.
            SourcePath = await _loadFile(_file);
        }

        /// <inheritdoc />
        public Task Save()
        {
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public IEditorData Clone()
        {
            // The clone reuses the current path and loader and does not call the loader again, so
            // cloning costs no new temporary file.
            return new MediaViewerData<T>(_file, _loadFile, Type, SourcePath, EditorFactory);
        }

        /// <inheritdoc />
        public ValueTask DisposeAsync()
        {
            return ValueTask.CompletedTask;
        }

        /// <inheritdoc />
        public MediaType Type    { get; }

        /// <inheritdoc />
        public string    SourcePath { get; private set; }
    }
}
