/*
 * Groups actions under case-insensitive group ids and hands them out sorted for display. Adding a
 * group or actions under an id that already exists appends the actions to the stored group instead
 * of replacing it. The first group's Order and Active settings therefore stay in force. ToSorted
 * orders each group's actions by Order in place, then returns the groups ordered by their own
 * Order.
 */
using System.Diagnostics.CodeAnalysis;

namespace MsbtEditor.Core;

public sealed class ContextActionCollection : IEnumerable<ContextActionGroup>
{
    private static readonly ContextActionGroupComparer GroupComparer = new();
    private static readonly ContextActionComparer ActionComparer = new();
    
    /// <summary>
    /// Keys ignore case, so the ids "Edit" and "edit" name the same group.
    /// </summary>
    private readonly Dictionary<string, ContextActionGroup> _groups = new(StringComparer.OrdinalIgnoreCase);

    public ContextActionCollection()
    {
    }
    
    public ContextActionCollection(params IEnumerable<ContextActionGroup> groups)
    {
        foreach (var group in groups)
            Add(group);
    }

    public int Count => _groups.Count;

    public ContextActionGroup this[string id] => _groups[id];

    /// <summary>
    /// When the id exists, the incoming group object is dropped and only its actions are kept. They
    /// are appended after the existing ones, which changes the stored group's Actions list.
    /// </summary>
    public void Add(ContextActionGroup group)
    {
        if (_groups.TryGetValue(group.Id, out var existing))
        {
            existing.Actions.AddRange(group.Actions);
            return;
        }
        
        _groups.Add(group.Id, group);
    }

    public bool TryGet(string id, [MaybeNullWhen(false)] out ContextActionGroup group) => _groups.TryGetValue(id, out group);
    
    /// <summary>
    /// A missing group is created with Order 100. For example, groups with Order 0 and 50 sort
    /// before it, and a group with Order 200 sorts after it.
    /// </summary>
    public void AddToGroup(string groupId, params IEnumerable<ContextAction> actions)
    {
        if (_groups.TryGetValue(groupId, out var group))
        {
            group.Actions.AddRange(actions);
            return;
        }
        
        var newGroup = new ContextActionGroup(groupId)
        {
            Order = 100,
            Actions =  [..actions]
        };
        _groups.Add(groupId, newGroup);
    }

    public bool HasActions() => _groups.Values.Any(group => group.Actions.Count > 0);
    
    /// <summary>
    /// Sorting changes each group's Actions list itself, so later enumeration also sees the sorted
    /// order. List.Sort and Array.Sort are not stable, so items with equal Order may come out in
    /// any relative order.
    /// </summary>
    public ContextActionGroup[] ToSorted()
    {
        foreach (var group in _groups.Values)
            group.Actions.Sort(ActionComparer);
        
        var array = _groups.Values.ToArray();
        Array.Sort(array, GroupComparer);
        return array;
    }

    /// <inheritdoc />
    public IEnumerator<ContextActionGroup> GetEnumerator() => _groups.Values.GetEnumerator();

    /// <inheritdoc />
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    
    /// <summary>
    /// A null entry sorts before any group; otherwise only Order is compared. ContextActionComparer
    /// below applies the same rule to single actions.
    /// </summary>
    private class ContextActionGroupComparer : IComparer<ContextActionGroup>
    {
        /// <inheritdoc />
        public int Compare(ContextActionGroup? x, ContextActionGroup? y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (ReferenceEquals(null, y)) return 1;
            if (ReferenceEquals(null, x)) return -1;
            return x.Order.CompareTo(y.Order);
        }
    }
    
    private class ContextActionComparer : IComparer<ContextAction>
    {
        /// <inheritdoc />
        public int Compare(ContextAction? x, ContextAction? y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (ReferenceEquals(null, y)) return 1;
            if (ReferenceEquals(null, x)) return -1;
            return x.Order.CompareTo(y.Order);
        }
    }
}
