/*
 * A named list of actions with a sort position and a settable Active flag. The id-taking
 * constructors satisfy the required Id, so an object initializer need not repeat it.
 */
using System.Diagnostics.CodeAnalysis;

namespace MsbtEditor.Core;

public sealed class ContextActionGroup
{
    public ContextActionGroup()
    {
        Actions = [];
    }
    
    [SetsRequiredMembers]
    public ContextActionGroup(string id)
        : this(id, [])
    {
    }
    
    [SetsRequiredMembers]
    public ContextActionGroup(string id, IEnumerable<ContextAction> actions)
        : this(id, [..actions])
    {
    }
    
    /// <summary>
    /// Keeps the given list itself rather than a copy, so later changes to that list show up in the
    /// group. The IEnumerable overload copies its items instead.
    /// </summary>
    [SetsRequiredMembers]
    public ContextActionGroup(string id, List<ContextAction> actions)
    {
        Id = id;
        Actions = actions;
    }

    public required string Id { get; init; }

    public int Order { get; init; }

    public bool Active { get; set; } = true;

    public List<ContextAction> Actions { get; init; }
}
