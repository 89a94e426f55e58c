namespace MsbtEditor.Core;

/// <summary>
/// Collects builders for the actions of one menu.
/// </summary>
public interface IContextActionProvider
{
    /// <summary>
    /// Adds a builder that fills the menu.
    /// </summary>
    void Add(Action<ContextActionCollection> builder);

    /// <summary>
    /// Builds the menu.
    /// </summary>
    ContextActionCollection GetActions();
}

/// <summary>
/// Collects builders for the actions of a menu about a TBase.
/// </summary>
public interface IContextActionProvider<TBase>
{
    /// <summary>
    /// Adds a builder for every item.
    /// </summary>
    void Add(Action<ContextActionCollection, TBase> builder);

    /// <summary>
    /// Adds a builder used only for items of type T.
    /// </summary>
    void Add<T>(Action<ContextActionCollection, T> builder) where T : TBase;

    /// <summary>
    /// Builds the menu for the item.
    /// </summary>
    ContextActionCollection GetActions(TBase data);
}

/// <summary>
/// Collects builders for the actions of a menu about a pair of items.
/// </summary>
public interface IContextActionProvider<TBase1, TBase2>
{
    /// <summary>
    /// Adds a builder for every pair.
    /// </summary>
    void Add(Action<ContextActionCollection, TBase1, TBase2> builder);

    /// <summary>
    /// Adds a builder used only for pairs of types T1 and T2.
    /// </summary>
    void Add<T1, T2>(Action<ContextActionCollection, T1, T2> builder) where T1 : TBase1 where T2 : TBase2;

    /// <summary>
    /// Builds the menu for the pair.
    /// </summary>
    ContextActionCollection GetActions(TBase1 data1, TBase2 data2);
}

/// <summary>
/// Menu of a file in the file browser.
/// </summary>
public interface IFileBrowserContextActionProvider : IContextActionProvider<FileData>;

/// <summary>
/// The header's File menu.
/// </summary>
public interface IHeaderFileContextActionProvider : IContextActionProvider;

/// <summary>
/// The header's Data menu.
/// </summary>
public interface IHeaderDataContextActionProvider : IContextActionProvider;

/// <summary>
/// The header's View menu.
/// </summary>
public interface IHeaderViewContextActionProvider : IContextActionProvider;

/// <summary>
/// The header's Editor menu for the active tab.
/// </summary>
public interface IHeaderEditorContextActionProvider : IContextActionProvider<IEditorData>;

/// <summary>
/// Menu of an editor tab.
/// </summary>
public interface IEditorTabContextActionProvider : IContextActionProvider<IEditorData, IEditorTabGroup>;

/// <summary>
/// Menu of a tab group.
/// </summary>
public interface IEditorTabGroupContextActionProvider : IContextActionProvider<IEditorTabGroup>;
