/*
 * Creates text editors for files of exactly type T, with one Monaco model per file shared by every
 * editor open on it. The first request for a file loads its text, waits for Monaco, creates a
 * model under a unique URI and records it in the shared model cache. Later requests clone an
 * editor already open on that file. Disposals run one at a time under a lock and free the model
 * once the last editor on the file is gone.
 */
using AeonSake.Blazor.Icons.Lucide;
using BlazorMonaco.Editor;
using MsbtEditor.Core;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices.JavaScript;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Range = BlazorMonaco.Range;

namespace MsbtEditor.Editors
{
    /// <summary>
    /// A text editor factory.
    /// </summary>
    /// <typeparam name="T">The type of file.</typeparam>
    /// <param name="editorOptions">Options for this editor.</param>
    internal sealed class TextEditorFactory<T>(TextEditorOptions<T> editorOptions, 
                                               IJsRuntimeProvider runtimeProvider,
                                               TextEditorModelCache modelCache,
                                               Task monacoReady) : IEditorFactory 
        where T : FileData
    {
        /// <summary>
        /// Holds every live editor for each file; later editors for that file are cloned from the
        /// first entry.
        /// </summary>
        private readonly ListDictionary<FileData, ITextEditorData> _editorCache = new();
        private readonly AsyncLock                                 _lock        = new();

        /// <inheritdoc />
        public string Name => $"Text Editor ({editorOptions.DisplayName})";

        /// <inheritdoc />
        public async Task<IEditorData> CreateEditor(FileData file)
        {
            // An exact type check, so a subclass of T is rejected.
            if (file.GetType() != typeof(T))
                throw new InvalidCastException("Cannot create " + Name + " for this file type.");

            ITextEditorData textData;
            if (_editorCache.TryGetValues(file, out var openEditors) && openEditors.Count > 0)
            {
                textData = (ITextEditorData)openEditors[0].Clone();
            }
            else
            {
                // The text is loaded before waiting for Monaco, so reading the file can overlap
                // with Monaco's startup.
                var content     = editorOptions.Factory((T)file);
                var contentText = await content.Load();
                // A file opened at start can come before Monaco has loaded in the page.
                await monacoReady;
                // A new GUID in the URI keeps models apart for files that share a name.
                var model = await Global.CreateModel(
                    runtimeProvider.Runtime,
                    contentText,
                    editorOptions.Language,
                    $"{editorOptions.Language}-{Guid.NewGuid()}-{file.Name}"
                );

                textData = new TextEditorData<T>(
                    (T)file,
                    model,
                    this, 
                    content, 
                    editorOptions,
                    OnCloneData,
                    DisposeData
                );
                modelCache.Add(model, file);
                // Every returned editor is tracked once (a clone through OnCloneData); DisposeData
                // removes one entry per disposal and frees the model only when none remain.
                _editorCache.Add(file, textData);
            }

            return textData;
        }

        private void OnCloneData(TextEditorData<T> data)
        {
            _editorCache.Add(data.File, data);
        }

        private Task DisposeData(IEditorData editorData)
        {
            // The lock serializes disposals, so two of them cannot both find themselves last and
            // free the model twice.
            return _lock.LockAsync(async () =>
            {
                if (editorData is not ITextEditorData textData)
                    return;
                // An instance that is no longer tracked returns here, so disposing it a second
                // time frees nothing.
                if (!_editorCache.RemoveValue(textData.File, textData)) return;
                if (_editorCache.HasValues(textData.File)) return;
                await textData.Model.DisposeModel();
                modelCache.Remove(textData.Model.Id);
            });
        }
    }
}
