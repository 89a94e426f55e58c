/*
 * Builds context menus from registered builder callbacks, each of which adds entries to a
 * ContextActionCollection. GetActions creates a new collection and runs every builder on it in the
 * order the builders were added, passing zero, one or two context values. The typed Add overloads
 * wrap a builder so that it runs only when the runtime value matches the narrower type. Otherwise
 * that builder is skipped. The sealed subclasses bind the bases to concrete context types and add
 * no members.
 */
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal abstract class ContextActionProvider : IContextActionProvider
{
    /// <summary>
    /// Builders are only ever appended, so they run in registration order and can never be removed.
    /// </summary>
    private readonly List<Action<ContextActionCollection>> _builders = [];

    public void Add(Action<ContextActionCollection> builder)
    {
        _builders.Add(builder);
    }

    public ContextActionCollection GetActions()
    {
        // A new collection is made on each call, so entries from earlier calls never pile up, and
        // with no builders the result is empty.
        ContextActionCollection actions = [];

        foreach (var builder in _builders) {
            builder(actions);
        }

        return actions;
    }
}

public abstract class ContextActionProvider<TBase> : IContextActionProvider<TBase>
{
    private readonly List<Action<ContextActionCollection, TBase>> _builders = [];

    public void Add(Action<ContextActionCollection, TBase> builder)
    {
        _builders.Add(builder);
    }
    public void Add<T>(Action<ContextActionCollection, T> builder) where T : TBase
    {
        // The typed builder is stored behind an adapter with the base signature, so one list can
        // hold both kinds.
        _builders.Add(ConvertBuilder(builder));
    }

    public ContextActionCollection GetActions(TBase data)
    {
        ContextActionCollection actions = [];

        foreach (var builder in _builders) {
            builder(actions, data);
        }

        return actions;
    }

    private static Action<ContextActionCollection, TBase> ConvertBuilder<T>(Action<ContextActionCollection, T> builder) where T : TBase
    {
        return (actions, data) => {
            // A pattern test is false for null, so a null value skips every typed builder, while
            // untyped builders still get called with null.
            if(data is T t) {
                builder(actions, t);
            }
       };
    }
}

internal sealed class EditorTabContextActionProvider : ContextActionProvider<IEditorData, IEditorTabGroup>, IEditorTabContextActionProvider
{

}

public abstract class ContextActionProvider<TBase1, TBase2> : IContextActionProvider<TBase1, TBase2>
{
    private readonly List<Action<ContextActionCollection, TBase1, TBase2>> _builders = [];

    public void Add(Action<ContextActionCollection, TBase1, TBase2> builder)
    {
        _builders.Add(builder);
    }
    public void Add<T1, T2>(Action<ContextActionCollection, T1, T2> builder) where T1 : TBase1 where T2 : TBase2
    {
        _builders.Add(ConvertBuilder(builder));
    }

    public ContextActionCollection GetActions(TBase1 data1, TBase2 data2)
    {
        ContextActionCollection actions = [];

        foreach (var builder in _builders) {
            builder(actions, data1, data2);
        }

        return actions;
    }

    private static Action<ContextActionCollection, TBase1, TBase2> ConvertBuilder<T1, T2>(Action<ContextActionCollection, T1, T2> builder) where T1 : TBase1 where T2 : TBase2
    {
        return (actions, data1, data2) => {
            // Both values must match. If data1 is a T1 but data2 is not a T2, the builder is
            // skipped and adds nothing.
            if(data1 is T1 t1) {
                if(data2 is T2 t2) {
                    builder(actions, t1, t2);
                }
            }
       };
    }
}

internal sealed class EditorTabGroupContextActionProvider : ContextActionProvider<IEditorTabGroup>, IEditorTabGroupContextActionProvider
{

}

internal sealed class FileBrowserContextActionProvider : ContextActionProvider<FileData>, IFileBrowserContextActionProvider
{

}

internal sealed class HeaderDataContextActionProvider : ContextActionProvider, IHeaderDataContextActionProvider
{

}

internal sealed class HeaderEditorContextActionProvider : ContextActionProvider<IEditorData>, IHeaderEditorContextActionProvider
{

}

internal sealed class HeaderFileContextActionProvider : ContextActionProvider, IHeaderFileContextActionProvider
{

}

internal sealed class HeaderViewContextActionProvider : ContextActionProvider, IHeaderViewContextActionProvider
{

}
