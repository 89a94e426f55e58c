using System.Collections;

namespace MsbtEditor.Core;

/// <summary>
/// File holding other files. Its children are loaded once, on the first Init, and are saved before
/// the container itself is written.
/// </summary>
public abstract class ContainerFileData : FileData, IEnumerable<FileData>
{
    private readonly IFilePathProvider _filePathProvider;
    private List<FileData> _children = [];
    private Task? _initTask;
    private DirectoryInfo? _tempDir;

    protected ContainerFileData(IFilePathProvider filePathProvider, IStorageProvider storageProvider, ContainerFileData? parent)
        : base(storageProvider, parent)
    {
        _filePathProvider = filePathProvider;
    }

    /// <summary>
    /// Loaded children; empty until Init.
    /// </summary>
    public IReadOnlyList<FileData> Children => _children;

    /// <summary>
    /// Folder the children are unpacked into, created on first use.
    /// </summary>
    public string GetTempDir() => (_tempDir ??= _filePathProvider.CreateTempDir()).FullName;

    /// <summary>
    /// Loads the children, once; later calls wait for that same load.
    /// </summary>
    public Task Init() => _initTask ??= Load();

    /// <summary>
    /// Loads the children and those of every nested container.
    /// </summary>
    public async Task InitAll()
    {
        await Init();
        foreach (var container in _children.OfType<ContainerFileData>())
            await container.InitAll();
    }

    /// <summary>
    /// Discards the changes and loads the children again; the old children are released.
    /// </summary>
    public async Task Reload()
    {
        var oldChildren = _children;
        IsModified = false;
        await (_initTask = Load());
        foreach (var child in oldChildren.Except(_children))
            child.Dispose();
    }

    /// <summary>
    /// Whether file is a loaded descendant.
    /// </summary>
    public bool Contains(FileData file) => FindAll(f => f == file).Any();

    /// <summary>
    /// First loaded descendant that matches, depth first.
    /// </summary>
    public FileData? Find(Func<FileData, bool> predicate) => FindAll(predicate).FirstOrDefault();

    /// <summary>
    /// All loaded descendants, depth first.
    /// </summary>
    public IEnumerable<FileData> FindAll() => FindAll(_ => true);

    /// <summary>
    /// Loaded descendants that match, depth first. The list is taken now, so a later reload does
    /// not change it.
    /// </summary>
    public IEnumerable<FileData> FindAll(Func<FileData, bool> predicate)
    {
        var result = new List<FileData>();
        foreach (var child in _children)
        {
            if (predicate(child))
                result.Add(child);
            if (child is ContainerFileData container)
                result.AddRange(container.FindAll(predicate));
        }
        return result;
    }

    /// <summary>
    /// Saves the children, then writes the container. An unmodified container is left as it is.
    /// </summary>
    public override async Task Save()
    {
        if (!IsModified)
            return;

        foreach (var child in _children)
            await child.Save();
        await InternalSave();
        await base.Save();
    }

    /// <inheritdoc />
    public IEnumerator<FileData> GetEnumerator() => _children.GetEnumerator();

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Reads the children from the container's content.
    /// </summary>
    protected abstract Task<List<FileData>> LoadChildren();

    /// <summary>
    /// Writes the children into the container's content.
    /// </summary>
    protected abstract Task InternalSave();

    /// <summary>
    /// Adds a child.
    /// </summary>
    internal void Attach(FileData file)
    {
        file.Parent = this;
        _children.Add(file);
    }

    /// <summary>
    /// Removes a child.
    /// </summary>
    internal void Detach(FileData file)
    {
        _children.Remove(file);
        file.Parent = null;
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            foreach (var child in _children)
                child.Dispose();
        }

        base.Dispose(disposing);
    }

    private async Task Load()
    {
        IsLoading = true;
        try
        {
            var children = await LoadChildren();
            foreach (var child in children)
                child.Parent = this;
            _children = children;
        }
        finally
        {
            IsLoading = false;
        }
    }
}
