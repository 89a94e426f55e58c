/*
 * Keeps each Monaco TextModel paired with its FileData, keyed by the model's Id, and runs every
 * read and write under one Lock so callers on different threads can share the cache.
 */
using System.Diagnostics.CodeAnalysis;
using BlazorMonaco.Editor;
using MsbtEditor.Core;

namespace MsbtEditor.Editors;

internal sealed class TextEditorModelCache
{
    private readonly Dictionary<string, (TextModel, FileData)> _cache = new();
    private readonly Lock _lock = new();

    public void Add(TextModel model, FileData file)
    {
        using var scope = _lock.EnterScope();
        // The indexer replaces any existing entry for the same Id instead of throwing on a
        // duplicate.
        _cache[model.Id] = (model, file);
    }

    public void Remove(string id)
    {
        using var scope = _lock.EnterScope();
        _cache.Remove(id);
    }

    public void Clear()
    {
        using var scope = _lock.EnterScope();
        _cache.Clear();
    }

    public bool TryGet(string id, [MaybeNullWhen(false)] out TextModel model, [MaybeNullWhen(false)] out FileData file)
    {
        using var scope = _lock.EnterScope();
        if (_cache.TryGetValue(id, out var value))
        {
            model = value.Item1;
            file = value.Item2;
            return true;
        }
        // On a miss both outs are null, which MaybeNullWhen(false) signals to callers.
        model = null;
        file = null;
        return false;
    }
}
