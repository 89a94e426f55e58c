/*
 * Keeps media viewer factories keyed by the exact file type they accept, and one type can hold
 * several of them, all returned by GetFactories. Lookups use typeof(T), so a factory registered
 * for a base type is not found for a derived type.
 */
using MsbtEditor.Core;
using System;
using System.Collections.Generic;

namespace MsbtEditor.Editors
{
    /// <summary>
    /// Provides factories that create media viewers. 
    /// </summary>
    internal sealed class MediaViewerProvider : IMediaViewerProvider
    {
        /// <summary>
        /// Each Register call adds one more factory under its type instead of replacing an earlier
        /// one.
        /// </summary>
        private readonly ListDictionary<Type, IEditorFactory> _factories = new();

        /// <inheritdoc />
        public bool HasFactory<T>() where T : FileData
        {
            return _factories.ContainsKey(typeof(T));
        }

        /// <inheritdoc />
        public IReadOnlyCollection<IEditorFactory> GetFactories<T>() where T : FileData
        {
            return _factories.GetValuesOrDefault(typeof(T));
        }

        /// <inheritdoc />
        public void Register<T>(MediaViewerOptions<T> options) where T : FileData
        {
            _factories.Add(typeof(T), new MediaViewerFactory<T>(options));
        }
    }
}
