/*
 * Holds the state behind one open text editor: the file, a Monaco text model, a content source
 * that loads and saves the file's text, and the modified and first-open flags. Reload moves text
 * from the content source into the model, and Save moves the model's text back; both clear the
 * modified flag, which also marks the file. Clones use the same model and content source. The
 * factory's callbacks track each clone and decide when the model is freed. A failed load leaves
 * error text in the model and makes the instance read-only until a reload or an import succeeds.
 */
using BlazorMonaco.Editor;
using MsbtEditor.Core;
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Range = BlazorMonaco.Range;

// ReSharper disable All

namespace MsbtEditor.Editors
{
    /// <summary>
    /// Provides the data for a text editor.
    /// </summary>
    /// <typeparam name="T">The type of file of this editor.</typeparam>
    internal sealed class TextEditorData<T> : ITextEditorData
        where T : FileData
    {
        private readonly            T                        _file;
        private readonly            ITextEditorContent       _editorContent;
        private readonly            TextEditorOptions<T>     _editorOptions;
        /// <summary>
        /// Called with each clone so the factory can track it alongside the original.
        /// </summary>
        private readonly Action<TextEditorData<T>>           _onCloneData;
        /// <summary>
        /// Called on disposal; the factory decides there whether the shared model is freed.
        /// </summary>
        private readonly Func<IEditorData, Task>             _disposeData;
        /// <summary>
        /// Backs IsModified and the Modified event.
        /// </summary>
        private readonly StateHandle<bool>                   _modified      = new(false);
        /// <summary>
        /// Starts true for a new instance; the copy constructor takes over this handle rather than
        /// creating a new one.
        /// </summary>
        private readonly StateHandle<bool>                   _firstOpen     = new(true);
        /// <summary>
        /// Copied by the copy constructor, so a clone of an instance that failed to load is not
        /// writable over the error text either.
        /// </summary>
        private          bool                                _readOnly      = false;

        /// <inheritdoc />
        public TypeWrapper<IEditorComponent>     Editor { get; } = TypeWrapper<IEditorComponent>.From<Components.TextEditor.TextEditor>();

        /// <summary>
        /// Initializes a new instance of <see cref="TextEditorData{T}"/>.
        /// </summary>
        /// <param name="file">The file being edited.</param>
        /// <param name="onCloneData">Invoked when a text editor data is cloned.</param>
        /// <param name="disposeData">Invoked when a text editor data is disposed.</param>
        public TextEditorData(
            T                                   file, 
            TextModel             model,
            IEditorFactory        editorFactory,
            ITextEditorContent    editorContent,
            TextEditorOptions<T>  editorOptions,
            Action<TextEditorData<T>>          onCloneData,
            Func<IEditorData, Task>            disposeData
        )
        {
            _file          = file;
            _editorContent = editorContent;
            _editorOptions = editorOptions;
            _onCloneData   = onCloneData;
            _disposeData   = disposeData;
            // Joins the language and the model id: language 'json' and model id 'm1' give
            // 'text-editor-json-m1'. Clones keep this Id because they share the model.
            Id            = "text-editor-" + editorOptions.Language + "-" + model.Id;
            EditorFactory = editorFactory;
            Model         = model;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        private TextEditorData(TextEditorData<T> data)
        {
            // A clone reuses the file, content source, options and callbacks, so every view shows
            // and saves the same text.
            _file          = data._file;
            _editorContent = data._editorContent;
            _editorOptions = data._editorOptions;
            _onCloneData   = data._onCloneData;
            _disposeData   = data._disposeData;
            _modified  = data._modified;
            _firstOpen = data._firstOpen;
            _readOnly  = data._readOnly;
            Id         = data.Id;
            EditorFactory = data.EditorFactory;
            Model         = data.Model;
        }

        /// <inheritdoc />
        public string                         Id            { get; }
        /// <inheritdoc />
        public IEditorFactory                 EditorFactory { get; }
        /// <inheritdoc />
        public FileData File          => _file;

        /// <inheritdoc />
        public bool IsModified
        {
            get => _modified.Value;
            set
            {
                // Setting the flag also sets the file's own IsModified, so the file reflects the
                // editor's state.
                _modified.Set(value);
                _file.IsModified = value;
            }
        }

        /// <inheritdoc />
        public bool IsReadOnly => _file.IsReadOnly || _editorContent.IsReadOnly || _readOnly;

        /// <inheritdoc />
        public event EventHandler Modified
        {
            // Handlers are attached to the modified handle's ValueChanged, so they are notified
            // through it when IsModified is set.
            add => _modified.ValueChanged += value;
            remove => _modified.ValueChanged -= value;
        }

        /// <inheritdoc />
        public async Task Reload()
        {
            // On success, the model gets the loaded text, the modified flag clears and read-only
            // state from an earlier failed load is lifted.
            try
            {
                var content = await _editorContent.Load();
                await Model.SetValue(content);
                IsModified = false;
                _readOnly = false;
            }
            catch (Exception ex)
            {
                // On failure, the model shows the error text in place of content, the instance
                // becomes read-only so Save refuses to write that text back, and the exception is
                // rethrown.
                await Model.SetValue("Failed to load file.\n" + ex.Message);
                _readOnly = true;
                throw;
            }
        }

        /// <inheritdoc />
        public async Task Save()
        {
            // After a failed load the model holds the error text, not the file's content.
            if (_readOnly)
                throw new InvalidOperationException("The file failed to load; reload it before saving.");

            // The text is taken with LF line endings whatever the model uses, and without
            // preserving a byte order mark.
            var content = await Model.GetValue(EndOfLinePreference.LF, false);
            await _editorContent.Save(content);
            // The flag clears only after the content source's Save returns; if that throws, the
            // editor stays modified.
            IsModified = false;
        }

        /// <inheritdoc />
        public IEditorData Clone()
        {
            // The clone is registered through the callback before it is returned, so the factory
            // counts it when later disposals decide whether to free the shared model.
            var clone = new TextEditorData<T>(this);
            _onCloneData(clone);
            return clone;
        }

        /// <inheritdoc />
        public async ValueTask DisposeAsync()
        {
            // The model is not freed here; the callback frees it only if no other tracked instance
            // on the file remains.
            await _disposeData(this);
        }

        /// <inheritdoc />
        public string     Language   => _editorOptions.Language;

        /// <inheritdoc />
        public int        TabSize    => _editorOptions.TabSize;

        /// <inheritdoc />
        public TextModel  Model      { get; }

        /// <inheritdoc />
        public object?    State      { get; set; }

        /// <inheritdoc />
        public bool       FirstOpen
        {
            get => _firstOpen.Value;
            set => _firstOpen.Set(value);
        }

        /// <inheritdoc />
        public Task<string> ExportText()
        {
            // Reads from the content source, not from the model, so unsaved edits in the editor
            // are not part of the export.
            return _editorContent.Load();
        }

        /// <inheritdoc />
        public async Task ImportText(string content)
        {
            // The model is set first; if the content source's Save then throws, the model holds
            // the new text while the flags keep their old values.
            await Model.SetValue(content);
            await _editorContent.Save(content);
            IsModified = false;
            _readOnly = false;
        }
    }
}
