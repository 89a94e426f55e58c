/*
 * Keeps the editor layout as a tree whose leaf nodes each hold one tab group, and tracks open
 * editor tabs by Id so several copies of one editor can live in different groups. Most operations
 * that take a group first check that it is registered in _tabGroups. They then change the group,
 * update the Id cache and dispose tabs that dropped out. Last, TrimTree collapses emptied or
 * single-child branches, or NodeChanged is raised on a tree node. Splits go through CreateNode,
 * which either inserts a sibling leaf or turns a leaf into a two-child container. The service
 * follows only the active group's selection, so ActiveTab mirrors that group's SelectedTab, and
 * file-type factories are gathered from all providers and cached.
 */
using Microsoft.Extensions.Logging;
using MsbtEditor.Core;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace MsbtEditor.App;

internal sealed class EditorService : IEditorService, IDisposable
{
    /// <summary>
    /// Delegate that takes a provider and a file type and returns that provider's factories for the
    /// type; GetFactories calls it once per provider on a cache miss.
    /// </summary>
    private static readonly Func<IEditorProvider, Type, IReadOnlyCollection<IEditorFactory>> FactoryGetter =
        typeof(FileData).GetMethodInvoker<IEditorProvider, IReadOnlyCollection<IEditorFactory>>(
            nameof(IEditorProvider.GetFactories), []);

    /// <summary>
    /// Providers consulted in enumeration order when a file type's factories are requested and not
    /// yet cached.
    /// </summary>
    private readonly IEnumerable<IEditorProvider> _editorProviders;
    /// <summary>
    /// Factories per file type, consulted before asking the providers again.
    /// </summary>
    private readonly ListDictionary<Type, IEditorFactory> _factoryCache = [];
    /// <summary>
    /// Each registered tab group mapped to the leaf node that holds it. A group counts as live only
    /// while it is a key here: VerifyTabGroup rejects any other group, and TrimTree unregisters and
    /// disposes groups that become empty.
    /// </summary>
    private readonly Dictionary<EditorTabGroup, EditorTreeNode> _tabGroups = [];
    /// <summary>
    /// Open tab instances grouped by Id, so copies opened in other groups share one entry. An entry
    /// is removed as soon as its set empties, which lets IsLastTab count the remaining copies.
    /// </summary>
    private readonly Dictionary<string, HashSet<IEditorData>> _tabCache = [];

    /// <summary>
    /// Builds the initial layout: a root with no tabs of its own and one empty leaf group beneath
    /// it, which becomes the active group. The root never carries a group, so every leaf has a
    /// non-null Parent, which CreateNode and the NotifyChanges calls rely on.
    /// </summary>
    public EditorService(IEnumerable<IEditorProvider> editorProviders)
    {
        _editorProviders = editorProviders;

        EditorTreeNode root = new();
        EditorTreeNode node = new()
        {
            Parent = root,
            Tabs = new EditorTabGroup()
        };
        root.Children.Add(node);

        _tabGroups.Add(node.Tabs, node);

        RootNode = root;
        _activeTabGroup = node.Tabs;

        // Only the active group is subscribed; the ActiveTabGroup setter moves this subscription
        // whenever the active group changes.
        _activeTabGroup.SelectedTabChanged += OnSelectedTabChanged;
    }

    public IEditorTreeNode RootNode { get; }

    public IEnumerable<IEditorTabGroup> TabGroups => _tabGroups.Keys;

    private IEditorTabGroup _activeTabGroup;
    public IEditorTabGroup ActiveTabGroup
    {
        get => _activeTabGroup;
        // Moves the selection subscription to the new group and copies its SelectedTab straight
        // into _activeTab, bypassing the ActiveTab setter so that switching groups raises
        // ActiveTabChanged exactly once, even when the selected tab object stays the same.
        private set
        {
            if (_activeTabGroup == value)
            {
                return;
            }

            _activeTabGroup.SelectedTabChanged -= OnSelectedTabChanged;

            _activeTabGroup = value;
            _activeTab = _activeTabGroup.SelectedTab;

            _activeTabGroup.SelectedTabChanged += OnSelectedTabChanged;
            ActiveTabChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    private IEditorData? _activeTab = null;
    public IEditorData? ActiveTab
    {
        get => _activeTab;
        // Raises ActiveTabChanged only when the reference actually changes.
        private set
        {
            if (_activeTab == value)
            {
                return;
            }

            _activeTab = value;
            ActiveTabChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler? ActiveTabChanged;

    /// <summary>
    /// Returns no factories for types that are not FileData. On a cache miss each provider's
    /// factories are added under the file type, and then the cached values for the type are
    /// returned.
    /// </summary>
    public IReadOnlyCollection<IEditorFactory> GetFactories(Type fileType)
    {
        if (!fileType.IsAssignableTo(typeof(FileData)))
        {
            return [];
        }

        if (_factoryCache.TryGetValues(fileType, out var factories))
        {
            return factories!;
        }

        foreach (var provider in _editorProviders)
        {
            _factoryCache.Add(fileType,
                FactoryGetter(provider, fileType));
        }

        return _factoryCache.GetValuesOrDefault(fileType);
    }

    /// <summary>
    /// The default is simply the first entry GetFactories returns, so provider order decides it;
    /// null when there are none.
    /// </summary>
    public IEditorFactory? GetDefaultFactory(Type fileType)
    {
        return GetFactories(fileType).FirstOrDefault();
    }

    public bool HasFactory(Type fileType)
    {
        return GetDefaultFactory(fileType) is not null;
    }

    public void SetActiveTabGroup(IEditorTabGroup tabGroup)
    {
        if (!VerifyTabGroup(tabGroup, out _))
        {
            return;
        }

        ActiveTabGroup = tabGroup;
    }

    /// <summary>
    /// Index -1 means append or reselect rather than insert at a position; this is the only LoadTab
    /// overload that can open a preview tab.
    /// </summary>
    public Task LoadTab(IEditorData tab, IEditorTabGroup tabGroup, bool asPreview = false)
    {
        return InternalLoadTab(tab, tabGroup, -1,
            SplitDirection.None, asPreview);
    }

    public Task LoadTab(IEditorData tab, IEditorTabGroup tabGroup, int index)
    {
        return InternalLoadTab(tab, tabGroup, index, SplitDirection.None);
    }

    /// <summary>
    /// Opens the tab in a new group placed beside tabGroup in the given direction; None behaves
    /// like a plain append.
    /// </summary>
    public Task LoadTab(IEditorData tab, IEditorTabGroup tabGroup,
        SplitDirection direction)
    {
        return InternalLoadTab(tab, tabGroup, -1, direction);
    }

    /// <summary>
    /// If oldTab is in the group it is swapped for newTab in place, then uncached and disposed.
    /// Otherwise newTab is added with AddOrSelect, which returns newTab itself when the group
    /// already holds a tab with that Id; the existing one is then selected and newTab is discarded.
    /// </summary>
    public async Task ReplaceTab(IEditorData oldTab, IEditorData newTab, 
        IEditorTabGroup tabGroup)
    {
        if (!VerifyTabGroup(tabGroup, out var foundTabGroup))
        {
            return;
        }

        var unusedTab = foundTabGroup.Replace(oldTab, newTab)
            ? oldTab : foundTabGroup.AddOrSelect(newTab);
        // newTab is registered before the discarded tab is uncached, so when the discarded tab is
        // newTab itself the two steps cancel out and the cache keeps its previous contents.
        AddTabToCache(newTab);
        if (unusedTab is not null)
        {
            RemoveTabFromCache(unusedTab);
            await unusedTab.DisposeAsync();
        }
    }

    /// <summary>
    /// Closes one instance wherever it is. The tab must be known to the Id cache, and the group
    /// loop stops at the first group that held it. Disposal happens only after the bookkeeping, and
    /// TrimTree then drops the group if it emptied.
    /// </summary>
    public async Task CloseTab(IEditorData tab)
    {
        if (!_tabCache.TryGetValue(tab.Id, out var instances))
        {
            return;
        }
        if (!instances.Remove(tab))
        {
            return;
        }

        foreach (var tabGroup in _tabGroups.Keys)
        {
            if (tabGroup.Remove(tab))
            {
                break;
            }
        }

        if (instances.Count == 0)
        {
            _tabCache.Remove(tab.Id);
        }

        await tab.DisposeAsync();
        TrimTree();
    }

    /// <summary>
    /// Unlike the overload without a group, the tab is removed from the given group before the
    /// cache, and a tab not present in that group leaves the cache untouched.
    /// </summary>
    public async Task CloseTab(IEditorData tab, IEditorTabGroup tabGroup)
    {
        if (!VerifyTabGroup(tabGroup, out var foundTabGroup))
        {
            return;
        }
        if (!_tabCache.TryGetValue(tab.Id, out var instances))
        {
            return;
        }

        if (!foundTabGroup.Remove(tab) || !instances.Remove(tab))
        {
            return;
        }
        if (instances.Count == 0)
        {
            _tabCache.Remove(tab.Id);
        }

        await tab.DisposeAsync();
        TrimTree();
    }

    /// <summary>
    /// Batch form of CloseTab: all bookkeeping runs first, then the removed tabs are disposed
    /// concurrently and the tree is trimmed once. Tabs missing from the cache, or listed a second
    /// time, fail the lookups and are skipped, so repeated entries do no harm.
    /// </summary>
    public async Task CloseTabs(IEnumerable<IEditorData> tabs)
    {
        var removedAny = false;
        List<IEditorData> removedTabs = [];
        foreach (var tab in tabs)
        {
            if (!_tabCache.TryGetValue(tab.Id, out var instances))
            {
                continue;
            }
            if (!instances.Remove(tab))
            {
                continue;
            }

            foreach (var tabGroup in _tabGroups.Keys)
            {
                if (tabGroup.Remove(tab))
                {
                    break;
                }
            }

            if (instances.Count == 0)
            {
                _tabCache.Remove(tab.Id);
            }

            removedTabs.Add(tab);
            removedAny = true;
        }
        if (!removedAny)
        {
            return;
        }

        // Parallel.ForEachAsync completes only after every DisposeAsync has finished, so TrimTree
        // runs after all disposals.
        await Parallel.ForEachAsync(removedTabs, async (tab, _) => await tab.DisposeAsync());
        TrimTree();
    }

    /// <summary>
    /// Same as the CloseTabs above but limited to one verified group; a tab leaves the cache only
    /// after it was found and removed in that group.
    /// </summary>
    public async Task CloseTabs(IEnumerable<IEditorData> tabs, IEditorTabGroup tabGroup)
    {
        if (!VerifyTabGroup(tabGroup, out var foundTabGroup))
        {
            return;
        }

        var removedAny = false;
        List<IEditorData> removedTabs = [];
        foreach (var tab in tabs)
        {
            if (!_tabCache.TryGetValue(tab.Id, out var instances))
            {
                continue;
            }
            if (!foundTabGroup.Remove(tab))
            {
                continue;
            }
            if (!instances.Remove(tab))
            {
                continue;
            }

            if (instances.Count == 0)
            {
                _tabCache.Remove(tab.Id);
            }

            removedTabs.Add(tab);
            removedAny = true;
        }
        if (!removedAny)
        {
            return;
        }

        await Parallel.ForEachAsync(removedTabs, async (tab, _) => await tab.DisposeAsync());
        TrimTree();
    }

    public Task CloseTabGroup(IEditorTabGroup tabGroup)
    {
        // The group's tab list is copied first because CloseTabs removes from that same list while
        // enumerating its input.
        return CloseTabs([.. tabGroup.Tabs], tabGroup);
    }

    /// <summary>
    /// Moves a tab to a position in another or the same group; index -1 appends or reselects.
    /// Within one group, a negative index or a single tab leaves nothing to reorder.
    /// </summary>
    public async Task MoveTab(IEditorData tab, IEditorTabGroup sourceTabGroup,
        IEditorTabGroup targetTabGroup, int index = -1)
    {
        if (sourceTabGroup == targetTabGroup)
        {
            if (index < 0 || sourceTabGroup.Tabs.Count == 1)
            {
                return;
            }
        }

        if (!VerifyTabGroup(sourceTabGroup, out var foundSourceTabGroup) 
            || !VerifyTabGroup(targetTabGroup, out var foundTargetTabGroup))
        {
            return;
        }

        // Removing the tab shifts later tabs left, so a target index past the old position is
        // lowered by one. Example: in [A, B, C] moving A to index 3 gives oldIndex 0 and index 2,
        // and after removal Insert at 2 yields [B, C, A].
        if (foundSourceTabGroup == foundTargetTabGroup)
        {
            var oldIndex = -1;
            for (var i = 0; i < foundSourceTabGroup.Tabs.Count; i++)
            {
                if (foundSourceTabGroup.Tabs[i] == tab)
                {
                    oldIndex = i;
                    break;
                }
            }
            index = oldIndex < index ? index - 1 : index;
        }

        if (!foundSourceTabGroup.Remove(tab))
        {
            return;
        }

        // If the target already holds a tab with the same Id, AddOrSelect keeps the existing
        // instance and returns the moved one, while Insert keeps the moved one and returns the old
        // one; either way the returned tab is uncached and disposed.
        var unusedTab = index < 0
            ? foundTargetTabGroup.AddOrSelect(tab) : foundTargetTabGroup.Insert(tab, index);
        if (unusedTab is not null)
        {
            RemoveTabFromCache(unusedTab);
            await unusedTab.DisposeAsync();
        }

        // The target becomes active before TrimTree, so a source group emptied and removed there
        // is no longer the active one.
        ActiveTabGroup = targetTabGroup;
        TrimTree();
    }

    /// <summary>
    /// Moves a tab into a new group split off the target in the given direction. A group's only tab
    /// cannot be split off into that same group, since removing it would empty the group before the
    /// split.
    /// </summary>
    public async Task MoveTab(IEditorData tab, IEditorTabGroup sourceTabGroup,
        IEditorTabGroup targetTabGroup, SplitDirection direction)
    {
        if (sourceTabGroup == targetTabGroup && sourceTabGroup.Tabs.Count == 1)
        {
            return;
        }
        if (direction == SplitDirection.None)
        {
            await MoveTab(tab, sourceTabGroup, targetTabGroup);
            return;
        }

        if (!VerifyTabGroup(sourceTabGroup, out var foundSourceTabGroup)
            || !VerifyTabGroup(targetTabGroup, out var foundTargetTabGroup))
        {
            return;
        }

        if (!foundSourceTabGroup.Remove(tab))
        {
            return;
        }

        var treeNode = _tabGroups[foundTargetTabGroup];
        // For a split direction CreateNode's oldTabs is always empty; the new leaf's group becomes
        // the target that is activated below.
        targetTabGroup = CreateNode(treeNode, [tab], direction, out var tabsToDispose).Tabs!;
        foreach (var unusedTab in tabsToDispose)
        {
            RemoveTabFromCache(unusedTab);
            await unusedTab.DisposeAsync();
        }

        ActiveTabGroup = targetTabGroup;
        TrimTree();
    }

    /// <summary>
    /// Opens a clone of the tab in a new group beside tabGroup and adds the clone to the Id cache.
    /// Nothing happens when direction is None or the tab does not belong to the group.
    /// </summary>
    public async Task DuplicateTab(IEditorData tab, IEditorTabGroup tabGroup,
        SplitDirection direction)
    {
        if (direction == SplitDirection.None)
        {
            return;
        }

        if (!VerifyTabGroup(tabGroup, out var foundTabGroup) || !tabGroup.Tabs.Contains(tab))
        {
            return;
        }

        var treeNode = _tabGroups[foundTabGroup];
        var newTab = tab.Clone();
        AddTabToCache(newTab);
        tabGroup = CreateNode(treeNode, [newTab], direction, out var tabsToDispose).Tabs!;
        foreach (var unusedTab in tabsToDispose)
        {
            RemoveTabFromCache(unusedTab);
            await unusedTab.DisposeAsync();
        }

        ActiveTabGroup = tabGroup;
        // Nothing was emptied, so no trim is needed. treeNode.Parent is notified: after a sibling
        // insert it is the shared container, and after a split treeNode has itself become the
        // container, so its parent spans the whole change.
        treeNode.Parent!.NotifyChanges();
    }

    /// <summary>
    /// Clones every tab of the group into a new group beside it, keeping order and the selected
    /// position. Example: with [A, B, C] and B selected, selectedTabIndex is 1, so the clone of B
    /// is selected even though the new group's constructor selected the first clone. Preview state
    /// is not copied.
    /// </summary>
    public async Task DuplicateTabGroup(IEditorTabGroup tabGroup, SplitDirection direction)
    {
        if (direction == SplitDirection.None)
        {
            return;
        }

        if (!VerifyTabGroup(tabGroup, out var foundTabGroup))
        {
            return;
        }

        var treeNode = _tabGroups[foundTabGroup];
        var selectedTabIndex = -1;
        var copiedTabs = new IEditorData[tabGroup.Tabs.Count];
        for (var i = 0; i < tabGroup.Tabs.Count; i++)
        {
            if (tabGroup.Tabs[i] == tabGroup.SelectedTab)
            {
                selectedTabIndex = i;
            }

            var newTab = tabGroup.Tabs[i].Clone();
            copiedTabs[i] = newTab;
            AddTabToCache(newTab);
        }

        tabGroup = CreateNode(treeNode, copiedTabs, direction, out var tabsToDispose).Tabs!;
        if (selectedTabIndex > -1)
        {
            tabGroup.Select(tabGroup.Tabs[selectedTabIndex]);
        }
        foreach (var unusedTab in tabsToDispose)
        {
            RemoveTabFromCache(unusedTab);
            await unusedTab.DisposeAsync();
        }

        ActiveTabGroup = tabGroup;
        treeNode.Parent!.NotifyChanges();
    }

    /// <summary>
    /// True only when exactly one open instance carries this tab's Id; false for tabs the cache
    /// does not know.
    /// </summary>
    public bool IsLastTab(IEditorData tab)
    {
        return _tabCache.TryGetValue(tab.Id, out var instances) && instances.Count == 1;
    }

    /// <summary>
    /// Returns one instance per open Id whose representative belongs to the file, optionally only
    /// modified ones. The representative is whichever instance the HashSet enumerates first.
    /// </summary>
    public IReadOnlyCollection<IEditorData> GetAllUniqueTabs(FileData file, bool modifiedOnly = false)
    {
        List<IEditorData> uniqueTabs = [];
        foreach (var instances in _tabCache.Values)
        {
            if (instances.Count == 0)
            {
                continue;
            }
            var tab = instances.First();
            if (tab.File != file)
            {
                continue;
            }
            if (modifiedOnly && !tab.IsModified)
            {
                continue;
            }
            uniqueTabs.Add(tab);
        }
        return uniqueTabs;
    }

    /// <summary>
    /// Same as the overload above, without the file filter.
    /// </summary>
    public IReadOnlyCollection<IEditorData> GetAllUniqueTabs(bool modifiedOnly = false)
    {
        List<IEditorData> uniqueTabs = [];
        foreach (var instances in _tabCache.Values)
        {
            if (instances.Count == 0)
            {
                continue;
            }
            var tab = instances.First();
            if (modifiedOnly && !tab.IsModified)
            {
                continue;
            }
            uniqueTabs.Add(tab);
        }
        return uniqueTabs;
    }

    /// <summary>
    /// Collects every instance of each Id whose representative belongs to the file, so copies in
    /// other groups close too, then hands them to CloseTabs for disposal and trimming.
    /// </summary>
    public Task CloseFile(FileData file)
    {
        List<IEditorData> tabs = [];
        foreach (var instances in _tabCache.Values)
        {
            if (instances.Count == 0)
            {
                continue;
            }
            if (instances.First().File != file)
            {
                continue;
            }
            tabs.AddRange(instances);
        }
        return CloseTabs(tabs);
    }

    /// <summary>
    /// Each file is checked against the whole cache; a file listed twice adds its tabs twice, and
    /// CloseTabs skips them the second time.
    /// </summary>
    public Task CloseFiles(IEnumerable<FileData> files)
    {
        List<IEditorData> tabs = [];
        foreach (var file in files)
        {
            foreach (var instances in _tabCache.Values)
            {
                if (instances.Count == 0)
                {
                    continue;
                }
                if (instances.First().File != file)
                {
                    continue;
                }
                tabs.AddRange(instances);
            }
        }
        return CloseTabs(tabs);
    }

    /// <summary>
    /// Resets to the startup layout: every group is disposed and the cache cleared, Vertical is
    /// cleared on the root and it gets a single fresh leaf, and only then are the collected tabs
    /// disposed concurrently. Assigning ActiveTabGroup unhooks the old group and sets ActiveTab to
    /// null, since the new group has no selection.
    /// </summary>
    public async Task CloseAllFiles()
    {
        List<IEditorData> tabs = [];
        foreach (var tabGroup in _tabGroups.Keys)
        {
            tabs.AddRange(tabGroup.Tabs);
            tabGroup.Dispose();
        }
        _tabCache.Clear();

        var node = (EditorTreeNode)RootNode;
        EditorTreeNode newNode = new()
        {
            Parent = node,
            Tabs = new EditorTabGroup()
        };
        node.Vertical = false;
        node.Children.Clear();
        node.Children.Add(newNode);
        _tabGroups.Clear();
        _tabGroups.Add(newNode.Tabs, newNode);
        ActiveTabGroup = newNode.Tabs;
        node.NotifyChanges();

        await Parallel.ForEachAsync(tabs, async (tab, _) => await tab.DisposeAsync());
    }

    /// <summary>
    /// Only the active group raises this, so ActiveTab follows that group's selection.
    /// </summary>
    private void OnSelectedTabChanged(object? sender, EventArgs args)
    {
        ActiveTab = ActiveTabGroup.SelectedTab;
    }

    /// <summary>
    /// A group passes only if it is this service's EditorTabGroup type and still registered; groups
    /// already trimmed away fail, and callers then return without changes.
    /// </summary>
    private bool VerifyTabGroup(IEditorTabGroup tabGroup,
        [NotNullWhen(true)] out EditorTabGroup? foundTabGroup)
    {
        foundTabGroup = null;

        if (tabGroup is not EditorTabGroup editorTabGroup)
        {
            return false;
        }
        if (!_tabGroups.ContainsKey(editorTabGroup))
        {
            return false;
        }

        foundTabGroup = editorTabGroup;
        return true;
    }

    /// <summary>
    /// Shared body of the LoadTab overloads. A preview always goes through AddOrSelect and ignores
    /// index; the single | evaluates both sides but gives the same result as ||. With a split
    /// direction the tab opens in a new group and nothing is discarded.
    /// </summary>
    private async Task InternalLoadTab(IEditorData tab, IEditorTabGroup tabGroup, int index,
        SplitDirection direction, bool asPreview = false)
    {
        if (!VerifyTabGroup(tabGroup, out var foundTabGroup))
        {
            return;
        }

        IEditorData? unusedTab;
        if (direction == SplitDirection.None)
        {
            unusedTab = index < 0 | asPreview
                ? foundTabGroup.AddOrSelect(tab, asPreview) : foundTabGroup.Insert(tab, index);
        }
        else
        {
            var treeNode = _tabGroups[foundTabGroup];
            tabGroup = CreateNode(treeNode, [tab], direction, out var tabsToDispose).Tabs!;
            unusedTab = tabsToDispose.Count > 0 ? tabsToDispose.First() : null;
        }

        // Registered before the discarded tab is uncached. If AddOrSelect returned this same tab
        // because its Id was already open in the group, the add and remove cancel out and the
        // existing instance stays selected. A displaced preview tab is uncached and disposed
        // instead.
        AddTabToCache(tab);
        if (unusedTab is not null)
        {
            RemoveTabFromCache(unusedTab);
            await unusedTab.DisposeAsync();
        }

        ActiveTabGroup = tabGroup;
        // After a split the original group has been re-mapped to a new child leaf, so its Parent
        // is the split container; after a plain add it is the leaf's own parent.
        _tabGroups[foundTabGroup].Parent!.NotifyChanges();
    }

    /// <summary>
    /// Adding the same instance twice leaves the set unchanged.
    /// </summary>
    private void AddTabToCache(IEditorData tab)
    {
        if (_tabCache.TryGetValue(tab.Id, out var instances))
        {
            instances.Add(tab);
        }
        else
        {
            _tabCache.Add(tab.Id, [ tab ]);
        }
    }

    /// <summary>
    /// Drops the whole Id entry once its last instance leaves, so no empty sets linger.
    /// </summary>
    private void RemoveTabFromCache(IEditorData tab)
    {
        if (!_tabCache.TryGetValue(tab.Id, out var instances))
        {
            return;
        }
        if (!instances.Remove(tab))
        {
            return;
        }

        if (instances.Count > 0)
        {
            return;
        }
        _tabCache.Remove(tab.Id);
    }

    /// <summary>
    /// Removes empty groups, collapses single-child chains and ensures at least one group exists.
    /// It loops over a snapshot because entries are removed inside the loop.
    /// </summary>
    private void TrimTree()
    {
        var node = (EditorTreeNode)RootNode;
        var resetActiveTab = false;
        var treeChanged = false;
        foreach ((EditorTabGroup tabGroup, EditorTreeNode treeNode) in _tabGroups.ToArray())
        {
            if (tabGroup.Tabs.Count > 0)
            {
                continue;
            }

            _tabGroups.Remove(tabGroup);
            tabGroup.Dispose();
            if (ActiveTabGroup == tabGroup)
            {
                resetActiveTab = true;
            }
            treeChanged = true;

            // Climbs from the empty leaf, detaching each node from its parent and continuing while
            // that parent is left with no children; the root has no parent, so it is never
            // detached.
            var remNode = treeNode;
            do
            {
                var parent = remNode.Parent;
                parent?.Children.Remove(remNode);
                remNode = parent;
            }
            while (remNode is not null && remNode.Children.Count == 0);
        }
        // The root is notified even when nothing was trimmed.
        if (!treeChanged)
        {
            node.NotifyChanges();
            return; // No changes have been made, no further logic is needed
        }

        foreach (var leaf in _tabGroups.Values)
        {
            // From each node at the bottom, go up the tree, until we encounter multiple child nodes.
            // What we essentially do here is remove the single child nodes and replace its tab group
            // with that of the last one encountered. The "last one encountered" is the bottom-most node.
            var lastChild = leaf;
            // Example: root → A → L, where A has only L. At L, A has one child, so lastChild stays
            // L; at A, root's slot for A is given to L and L.Parent becomes root, dropping A. A
            // parent with several children becomes the new lastChild, which ends the replacing for
            // that leaf.
            for (var child = lastChild; child.Parent is not null; child = child.Parent!)
            {
                var parent = child.Parent;
                if (lastChild != child)
                {
                    var childIndex = parent.Children.IndexOf(child);
                    parent.Children[childIndex] = lastChild;
                    lastChild.Parent = parent;
                }
                if (parent.Children.Count > 1)
                {
                    lastChild = parent;
                }
            }
        }
        // If every group was trimmed the root is left empty, so a fresh empty leaf is added to
        // keep one group available.
        if (node.Children.Count == 0)
        {
            var newNode = new EditorTreeNode()
            {
                Parent = node,
                Tabs = new EditorTabGroup()
            };
            node.Children.Add(newNode);
            _tabGroups.Add(newNode.Tabs, newNode);
        }
        // The new active group is whichever key the dictionary enumerates first.
        if (resetActiveTab)
        {
            ActiveTabGroup = _tabGroups.First().Key;
        }
        node.NotifyChanges();
    }

    /// <summary>
    /// With None the tabs go into the node's own group, and same-Id duplicates come back in oldTabs
    /// for disposal. Otherwise a new leaf holding the tabs is placed along the parent's axis as a
    /// sibling, or across it by splitting the leaf.
    /// </summary>
    private EditorTreeNode CreateNode(EditorTreeNode node, IEnumerable<IEditorData> tabs,
        SplitDirection direction, out IList<IEditorData> oldTabs)
    {
        if (direction == SplitDirection.None)
        {
            oldTabs = node.Tabs?.AddRange(tabs) ?? [];
            return node;
        }

        EditorTreeNode newNode = new()
        {
            Tabs = new EditorTabGroup(tabs)
        };
        // Up and Down count as along the axis of a Vertical parent, Left and Right of a
        // non-vertical one; these add a sibling before or after the node. A direction across the
        // axis splits the leaf into a container of the opposite orientation. Example: Up under a
        // non-vertical parent calls SplitNode with vertical true, putting the new leaf first.
        switch (direction)
        {
            case SplitDirection.Up when node.Parent!.Vertical:
            case SplitDirection.Left when !node.Parent!.Vertical:
                AddSiblingNode(node, newNode);
                break;
            case SplitDirection.Down when node.Parent!.Vertical:
            case SplitDirection.Right when !node.Parent!.Vertical:
                AddSiblingNode(node, newNode, false);
                break;
            case SplitDirection.Up:
            case SplitDirection.Left:
                SplitNode(node, newNode, !node.Parent!.Vertical);
                break;
            case SplitDirection.Down:
            case SplitDirection.Right:
                SplitNode(node, newNode, !node.Parent!.Vertical, false);
                break;
            case SplitDirection.None:
            default:
                break;
        }

        // The split paths return no tabs to dispose; when their checks pass, AddSiblingNode or
        // SplitNode has already registered the new group.
        oldTabs = [];
        return newNode;
    }

    /// <summary>
    /// Inserts newNode at the node's index, or one after it, under the same parent, and registers
    /// its group. Example: a node at index 1 with before false puts newNode at index 2.
    /// </summary>
    private void AddSiblingNode(EditorTreeNode node, EditorTreeNode newNode, bool before = true)
    {
        if (node.Parent is null || newNode.Tabs is null)
        {
            return;
        }

        var index = node.Parent.Children.IndexOf(node);
        if (index == -1)
        {
            return;
        }

        newNode.Parent = node.Parent;
        node.Parent.Children.Insert(index + (before ? 0 : 1), newNode);
        _tabGroups[newNode.Tabs] = newNode;
    }

    /// <summary>
    /// Only a leaf with a group can be split. The leaf turns into a container, its group moves into
    /// a new child leaf, and the new node is added first unless before is false, where the swap
    /// puts the old group first.
    /// </summary>
    private void SplitNode(EditorTreeNode node, EditorTreeNode newNode, bool vertical, bool before = true)
    {
        if (node.Tabs is null || node.Children.Count > 0 || newNode.Tabs is null)
        {
            return;
        }

        newNode.Parent = node;

        EditorTreeNode prevNode = new()
        {
            Parent = node,
            Tabs = node.Tabs
        };

        if (!before)
        {
            (newNode, prevNode) = (prevNode, newNode);
        }

        node.Vertical = vertical;
        node.Tabs = null;
        node.Children.Add(newNode);
        node.Children.Add(prevNode);

        // Re-registering the old group points it at its new child leaf, overwriting its mapping to
        // the container that no longer holds tabs.
        _tabGroups[newNode.Tabs] = newNode;
        _tabGroups[prevNode.Tabs] = prevNode;
    }

    /// <summary>
    /// Unhooks the active group and disposes every group. It then blocks on each tab's DisposeAsync
    /// through Task.Run inside Parallel.ForEach, and an exception from one disposal is swallowed so
    /// the others still run.
    /// </summary>
    public void Dispose()
    {
        _activeTabGroup.SelectedTabChanged -= OnSelectedTabChanged;
        _activeTab = null;

        List<IEditorData> tabs = [];
        foreach (var tabGroup in _tabGroups.Keys)
        {
            tabs.AddRange(tabGroup.Tabs);

            tabGroup.Dispose();
        }

        Parallel.ForEach(tabs, tab =>
        {
            try
            {
                Task.Run(() => tab.DisposeAsync().AsTask()).Wait();
            }
            catch {}
        });
    }

    /// <summary>
    /// A layout node is either a leaf carrying Tabs or a container whose Children are arranged by
    /// Vertical; the root never carries Tabs.
    /// </summary>
    private class EditorTreeNode : IEditorTreeNode
    {
        public EditorTreeNode? Parent { get; set; }

        IReadOnlyList<IEditorTreeNode> IEditorTreeNode.Children => Children;
        public List<EditorTreeNode> Children { get; } = [];
        public bool Vertical { get; set; }

        public EditorTabGroup? Tabs { get; set; }
        IEditorTabGroup? IEditorTreeNode.Tabs => Tabs;

        public event EventHandler? NodeChanged;
        /// <summary>
        /// Raises NodeChanged; the service calls this on the node whose subtree it changed.
        /// </summary>
        public void NotifyChanges()
        {
            NodeChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// An ordered tab list with one selected tab and at most one preview tab, which is kept at the
    /// end because new regular tabs are inserted before it. A tab stops being the preview when it
    /// is modified, reselected while selected, replaced, removed, or when a tab with its Id is
    /// added.
    /// </summary>
    private class EditorTabGroup : IEditorTabGroup, IDisposable
    {
        private readonly List<IEditorData> _tabs;

        public EditorTabGroup()
        {
            _tabs = [];
        }

        /// <summary>
        /// Selects the first given tab; no preview is set.
        /// </summary>
        public EditorTabGroup(IEnumerable<IEditorData> tabs)
        {
            _tabs = [.. tabs];
            SelectedTab = _tabs.Count > 0 ? _tabs[0] : null;
        }

        public event EventHandler? TabsChanged;
        public event EventHandler? SelectedTabChanged;
        public event EventHandler? PreviewTabChanged;

        public IReadOnlyList<IEditorData> Tabs => _tabs;
        public IEditorData? SelectedTab { get; private set; }
        public IEditorData? PreviewTab { get; private set; }

        /// <summary>
        /// Adds a tab, or, if one with the same Id is present, selects that one and returns the
        /// given tab for the caller to dispose. Example: with [A, P] where P is the preview, adding
        /// B normally gives [A, B, P] and returns null, while adding B as preview gives [A, B] with
        /// B as preview and returns P.
        /// </summary>
        public IEditorData? AddOrSelect(IEditorData tab, bool asPreview = false)
        {
            var foundTab = FindId(tab);
            var found = foundTab is not null;

            var wasSelected = found && SelectedTab == foundTab;
            var wasPreview = found && PreviewTab == foundTab;

            if (found)
            {
                SelectedTab = foundTab;
                foundTab = tab;
            }
            else
            {
                if (PreviewTab is not null && !asPreview)
                {
                    _tabs.Insert(_tabs.Count - 1, tab);
                }
                else
                {
                    _tabs.Add(tab);
                }
                SelectedTab = tab;
            }

            var previewChanged = false;
            if (PreviewTab is not null)
            {
                // Reopening the current preview turns it into a regular tab, while opening a new
                // preview evicts the old one.
                if (wasPreview || (asPreview && !found))
                {
                    if (!wasPreview)
                    {
                        _tabs.Remove(PreviewTab);
                        foundTab = PreviewTab;
                    }
                    PreviewTab.Modified -= OnPreviewTabModified;
                    PreviewTab = null;
                    previewChanged = true;
                }
            }
            if (asPreview && !found)
            {
                tab.Modified += OnPreviewTabModified;
                PreviewTab = tab;
                previewChanged = true;
            }

            // Events fire only after all state is updated, and only for what changed.
            if (!found)
            {
                TabsChanged?.Invoke(this, EventArgs.Empty);
            }
            if (!wasSelected)
            {
                SelectedTabChanged?.Invoke(this, EventArgs.Empty);
            }
            if (previewChanged)
            {
                PreviewTabChanged?.Invoke(this, EventArgs.Empty);
            }
            return foundTab;
        }

        /// <summary>
        /// Appends tabs ahead of any preview. Tabs whose Id is already present, including repeats
        /// within the input, are collected for disposal instead of being added. Matching the
        /// preview's Id turns the preview into a regular tab, and TabsChanged fires for any
        /// non-empty input even if nothing was added.
        /// </summary>
        public IList<IEditorData> AddRange(IEnumerable<IEditorData> tabs)
        {
            List<IEditorData> oldTabs = [];
            var selectedTabChanged = false;
            var previewTabChanged = false;
            var tabCount = 0;

            foreach (var tab in tabs)
            {
                if (ContainsId(tab))
                {
                    oldTabs.Add(tab); // Add tab for disposal later
                }
                else if (PreviewTab is not null)
                {
                    _tabs.Insert(_tabs.Count - 1, tab);
                }
                else
                {
                    _tabs.Add(tab);
                }

                if (tab.Id == PreviewTab?.Id)
                {
                    previewTabChanged = true;
                }

                tabCount++;
            }

            if (tabCount == 0)
            {
                return oldTabs;
            }

            if (SelectedTab is null)
            {
                SelectedTab = _tabs[0];
                selectedTabChanged = true;
            }

            if (previewTabChanged)
            {
                PreviewTab!.Modified -= OnPreviewTabModified;
                PreviewTab = null;
            }

            TabsChanged?.Invoke(this, EventArgs.Empty);
            if (selectedTabChanged)
            {
                SelectedTabChanged?.Invoke(this, EventArgs.Empty);
            }
            if (previewTabChanged)
            {
                PreviewTabChanged?.Invoke(this, EventArgs.Empty);
            }
            return oldTabs;
        }

        /// <summary>
        /// Places the tab at index, from 0 through Count, and selects it; an index equal to Count
        /// lands before a preview. A same-Id instance already in the group is removed after the
        /// insert and returned for disposal. Example: inserting B2, which has B's Id, into [A, B,
        /// C] at 3 gives [A, B, C, B2], then [A, C, B2], and returns B.
        /// </summary>
        public IEditorData? Insert(IEditorData tab, int index)
        {
            if (index < 0 || index > _tabs.Count)
            {
                return null;
            }

            var foundTab = FindId(tab);
            var found = foundTab is not null;

            var selectedPrevious = found && SelectedTab == foundTab;
            var wasPreview = found && PreviewTab == foundTab;

            if (index == _tabs.Count)
            {
                if (PreviewTab is not null)
                {
                    index--;
                }
            }

            _tabs.Insert(index, tab);
            if (found)
            {
                _tabs.Remove(foundTab!);
            }
            SelectedTab = tab;
            if (wasPreview)
            {
                PreviewTab!.Modified -= OnPreviewTabModified;
                PreviewTab = null;
            }

            TabsChanged?.Invoke(this, EventArgs.Empty);
            if (!selectedPrevious)
            {
                SelectedTabChanged?.Invoke(this, EventArgs.Empty);
            }
            if (wasPreview)
            {
                PreviewTabChanged?.Invoke(this, EventArgs.Empty);
            }
            return foundTab != tab ? foundTab : null;
        }

        /// <summary>
        /// Swaps by reference at the same position and returns false when oldTab is not a member.
        /// Selection follows the swap, and a replaced preview is not carried over to newTab.
        /// </summary>
        public bool Replace(IEditorData oldTab, IEditorData newTab)
        {
            var index = IndexOf(oldTab);
            if (index < 0)
            {
                return false;
            }

            var wasSelected = SelectedTab == oldTab;
            var wasPreview = PreviewTab == oldTab;

            _tabs.Insert(index, newTab);
            _tabs.Remove(oldTab);

            if (wasSelected)
            {
                SelectedTab = newTab;
            }
            if (wasPreview)
            {
                PreviewTab!.Modified -= OnPreviewTabModified;
                PreviewTab = null;
            }

            TabsChanged?.Invoke(this, EventArgs.Empty);
            if (wasSelected)
            {
                SelectedTabChanged?.Invoke(this, EventArgs.Empty);
            }
            if (wasPreview)
            {
                PreviewTabChanged?.Invoke(this, EventArgs.Empty);
            }
            return true;
        }

        /// <summary>
        /// Selecting the tab that is already selected and is the preview turns it into a regular
        /// tab.
        /// </summary>
        public void Select(IEditorData tab)
        {
            if (!_tabs.Contains(tab))
            {
                return;
            }

            var selectedPrevious = SelectedTab == tab;
            var wasPreview = PreviewTab == tab;

            SelectedTab = tab;
            if (selectedPrevious && wasPreview)
            {
                PreviewTab!.Modified -= OnPreviewTabModified;
                PreviewTab = null;
            }
            
            if (!selectedPrevious)
            {
                SelectedTabChanged?.Invoke(this, EventArgs.Empty);
            }
            if (selectedPrevious && wasPreview)
            {
                PreviewTabChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Selection moves to the left neighbor, or to the new first tab when index 0 was removed.
        /// Example: removing selected B from [A, B, C] selects A; removing selected A selects B.
        /// </summary>
        public bool Remove(IEditorData tab)
        {
            var index = _tabs.IndexOf(tab);
            if (index < 0)
            {
                return false;
            }
            _tabs.RemoveAt(index);

            var wasSelected = SelectedTab == tab;
            var wasPreview = PreviewTab == tab;
            if (wasSelected)
            {
                SelectedTab = _tabs.Count > 0 ? _tabs[index > 0 ? index - 1 : 0] : null;
            }
            if (wasPreview)
            {
                PreviewTab!.Modified -= OnPreviewTabModified;
                PreviewTab = null;
            }

            TabsChanged?.Invoke(this, EventArgs.Empty);
            if (wasSelected)
            {
                SelectedTabChanged?.Invoke(this, EventArgs.Empty);
            }
            if (wasPreview)
            {
                PreviewTabChanged?.Invoke(this, EventArgs.Empty);
            }
            return true;
        }

        /// <summary>
        /// Removes the listed tabs that are present and returns them for the caller to dispose; a
        /// removed selection falls back to the first remaining tab.
        /// </summary>
        public IList<IEditorData> RemoveRange(IEnumerable<IEditorData> tabs)
        {
            List<IEditorData> tabsToDispose = [];

            var selectedTabChanged = false;
            var previewTabChanged = false;
            foreach (var tab in tabs)
            {
                if (_tabs.Remove(tab))
                {
                    if (tab == SelectedTab)
                    {
                        selectedTabChanged = true;
                    }
                    if (tab == PreviewTab)
                    {
                        previewTabChanged = true;
                    }
                    tabsToDispose.Add(tab);
                }
            }
            if (tabsToDispose.Count == 0)
            {
                return tabsToDispose;
            }

            if (selectedTabChanged)
            {
                SelectedTab = _tabs.Count > 0 ? _tabs[0] : null;
            }
            if (previewTabChanged)
            {
                PreviewTab!.Modified -= OnPreviewTabModified;
                PreviewTab = null;
            }

            TabsChanged?.Invoke(this, EventArgs.Empty);
            if (selectedTabChanged)
            {
                SelectedTabChanged?.Invoke(this, EventArgs.Empty);
            }
            if (previewTabChanged)
            {
                PreviewTabChanged?.Invoke(this, EventArgs.Empty);
            }
            return tabsToDispose;
        }

        /// <summary>
        /// Id matching treats any instance with the same Id as present, unlike IndexOf, which
        /// compares references.
        /// </summary>
        private bool ContainsId(IEditorData tab)
        {
            return _tabs.Any(t => t.Id == tab.Id);
        }

        private IEditorData? FindId(IEditorData tab)
        {
            return _tabs.Find(t => t.Id == tab.Id);
        }

        private int IndexOf(IEditorData tab)
        {
            return _tabs.IndexOf(tab);
        }

        /// <summary>
        /// Editing a preview tab turns it into a regular tab; the handler unsubscribes itself.
        /// </summary>
        private void OnPreviewTabModified(object? sender, EventArgs args)
        {
            if (PreviewTab is null)
            {
                return;
            }

            PreviewTab.Modified -= OnPreviewTabModified;
            PreviewTab = null;
            PreviewTabChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears the list, selection and preview hook without disposing the tabs themselves; the
        /// service disposes them.
        /// </summary>
        public void Dispose()
        {
            _tabs.Clear();
            SelectedTab = null;
            if (PreviewTab is not null)
            {
                PreviewTab.Modified -= OnPreviewTabModified;
            }
            PreviewTab = null;
        }
    }
}
