namespace MsbtEditor.Core;

/// <summary>
/// A file opened in the editor, read and written through its storage provider. Raw access reads
/// and writes the stored bytes, bypassing a compression wrapper.
/// </summary>
public abstract class FileData : IDisposable
{
    private readonly IStorageProvider _storageProvider;
    private readonly IStorageProvider _rawProvider;
    private bool _isModified;

    protected FileData(IStorageProvider storageProvider, ContainerFileData? parent = null)
    {
        _storageProvider = storageProvider;
        // After unwrapping, this file owns the inner provider and disposes it itself.
        _rawProvider = storageProvider is CompressionWrapper wrapper ? wrapper.Unwrap() : storageProvider;
        Parent = parent;
    }

    /// <summary>
    /// File name.
    /// </summary>
    public string Name => _storageProvider.Name;

    /// <summary>
    /// Path of the backing file; for a container entry, the unpacked temporary file.
    /// </summary>
    public string InternalFilePath => _storageProvider.FilePath;

    /// <summary>
    /// Whether the file exists only inside the editor, such as an archive entry.
    /// </summary>
    public bool IsVirtual => _storageProvider.IsVirtual;

    /// <summary>
    /// Whether the stored bytes are compressed.
    /// </summary>
    public bool IsCompressed => _storageProvider.IsCompressed;

    /// <summary>
    /// Whether the file may not be changed.
    /// </summary>
    public virtual bool IsReadOnly => false;

    /// <summary>
    /// Whether the file has unsaved changes. Setting it marks every ancestor as modified too.
    /// </summary>
    public bool IsModified
    {
        get => _isModified;
        set
        {
            var changed = _isModified != value;
            _isModified = value;
            if (value && Parent != null)
                Parent.IsModified = true;
            if (changed)
                ModifiedChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raised when IsModified changes.
    /// </summary>
    public event EventHandler? ModifiedChanged;

    /// <summary>
    /// Whether the file is loading its content.
    /// </summary>
    public bool IsLoading { get; protected set; }

    /// <summary>
    /// Container holding this file, or null for a top-level file.
    /// </summary>
    public ContainerFileData? Parent { get; internal set; }

    /// <summary>
    /// Path shown to the user: the parent's path plus the name, or InternalFilePath at top level.
    /// </summary>
    public string GetFilePath() => Parent == null ? InternalFilePath : Parent.GetFilePath() + "/" + Name;

    /// <summary>
    /// Copies the content to destination; raw copies the stored bytes.
    /// </summary>
    public async Task Read(Stream destination, bool raw)
    {
        await using var stream = GetProvider(raw).GetReadStream();
        await stream.CopyToAsync(destination);
    }

    /// <summary>
    /// Replaces the content with source; raw replaces the stored bytes.
    /// </summary>
    public Task Write(Stream source, bool raw) => Write(stream => source.CopyToAsync(stream), raw);

    /// <summary>
    /// Saves the file. Content is written when changed, so this clears the modified flag.
    /// </summary>
    public virtual Task Save()
    {
        IsModified = false;
        // A folder writes nothing of its own: it is saved once none of its children is modified.
        for (var folder = Parent as FolderFileData; folder is { IsModified: true } && !folder.Children.Any(c => c.IsModified); folder = folder.Parent as FolderFileData)
            folder.IsModified = false;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Renames the file.
    /// </summary>
    public Task Rename(string newName)
    {
        var oldPath = InternalFilePath + "/";
        _storageProvider.Rename(newName);
        // The files and folders below a renamed folder moved with it on disk; an archive's entries stay where they are.
        if (this is ContainerFileData container)
            foreach (var file in container.FindAll(f => f.InternalFilePath.StartsWith(oldPath)))
                file._storageProvider.Relocate(InternalFilePath + "/" + file.InternalFilePath[oldPath.Length..]);
        MarkParentModified();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Deletes the file and removes it from its parent.
    /// </summary>
    public Task Delete()
    {
        _storageProvider.Delete();
        Parent?.Detach(this);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Removes the file from its parent and releases it.
    /// </summary>
    public void Unload()
    {
        Parent?.Detach(this);
        Dispose();
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Reads the decompressed content.
    /// </summary>
    protected Task<T> Read<T>(Func<Stream, T> reader) => Read(reader, false);

    /// <summary>
    /// Reads the content; raw reads the stored bytes.
    /// </summary>
    protected Task<T> Read<T>(Func<Stream, T> reader, bool raw) => Read<T>(stream => Task.FromResult(reader(stream)), raw);

    /// <summary>
    /// Reads the decompressed content.
    /// </summary>
    protected Task<T> Read<T>(Func<Stream, Task<T>> reader) => Read(reader, false);

    /// <summary>
    /// Reads the content; raw reads the stored bytes.
    /// </summary>
    protected async Task<T> Read<T>(Func<Stream, Task<T>> reader, bool raw)
    {
        await using var stream = GetProvider(raw).GetReadStream();
        // Disposes on the reader's thread: the file's lock must not wait for a busy UI thread.
        return await reader(stream).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the decompressed content on a pool thread.
    /// </summary>
    protected Task<T> ReadAsync<T>(Func<Stream, T> reader) => Read(stream => Task.Run(() => reader(stream)));

    /// <summary>
    /// Writes the decompressed content.
    /// </summary>
    protected Task Write(Action<Stream> writer) => Write(writer, false);

    /// <summary>
    /// Writes the content; raw writes the stored bytes.
    /// </summary>
    protected Task Write(Action<Stream> writer, bool raw) => Write(stream =>
    {
        writer(stream);
        return Task.CompletedTask;
    }, raw);

    /// <summary>
    /// Writes the decompressed content.
    /// </summary>
    protected Task Write(Func<Stream, Task> writer) => Write(writer, false);

    /// <summary>
    /// Writes the content; raw writes the stored bytes. The content is stored when the writer ends,
    /// and the parent is marked modified, since its packed copy is now out of date.
    /// </summary>
    protected async Task Write(Func<Stream, Task> writer, bool raw)
    {
        await using (var stream = GetProvider(raw).GetWriteStream())
        {
            await writer(stream);
        }
        MarkParentModified();
    }

    /// <summary>
    /// Opens the decompressed content for reading.
    /// </summary>
    protected Stream GetReadStream() => _storageProvider.GetReadStream();

    /// <summary>
    /// Opens a stream that replaces the decompressed content when disposed.
    /// </summary>
    protected Stream GetWriteStream() => _storageProvider.GetWriteStream();

    /// <summary>
    /// Releases the storage providers.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
            return;

        _storageProvider.Dispose();
        _rawProvider.Dispose();
    }

    private IStorageProvider GetProvider(bool raw) => raw ? _rawProvider : _storageProvider;

    /// <summary>
    /// A write inside an archive leaves the archive to be saved; folders alone have nothing left
    /// to write.
    /// </summary>
    private void MarkParentModified()
    {
        for (var container = Parent; container != null; container = container.Parent)
        {
            if (container is not FolderFileData)
            {
                Parent!.IsModified = true;
                return;
            }
        }
    }
}
