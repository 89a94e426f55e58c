/*
 * Queues startup data first-in first-out: Add enqueues, and Get returns the oldest entry, or a new
 * empty instance when the queue is empty.
 */
using System.Collections.Generic;
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class InitializationDataProvider : IInitializationDataProvider
{
    private readonly Queue<InitializationData> _data = [];

    public InitializationData Get()
    {
        return _data.TryDequeue(out InitializationData? data) ? data : new InitializationData();
    }

    internal void Add(InitializationData data)
    {
        _data.Enqueue(data);
    }
}
