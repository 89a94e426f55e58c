/*
 * Storage provider for a directory on disk. Its streams carry no content: both read and write
 * return a fresh empty MemoryStream, so anything written is discarded. Move, Rename and Delete act
 * on the directory itself under a single-slot semaphore, and Delete removes the directory together
 * with everything inside it.
 */
namespace MsbtEditor.Core;

public sealed class FolderStorageProvider : IStorageProvider
{
    private readonly bool _isVirtual;
    private readonly SemaphoreSlim _lock;

    /// <summary>
    /// Replaced by Move and Relocate; Relocate only repoints it and touches nothing on disk. Rename
    /// on a root directory, which has no parent, passes the bare name to Move, where it is resolved
    /// against the current directory.
    /// </summary>
    private DirectoryInfo _directoryInfo;
    private bool _disposed;
    
    public FolderStorageProvider(DirectoryInfo directoryInfo, bool isVirtual)
    {
        _isVirtual = isVirtual;
        _lock = new SemaphoreSlim(1, 1);
        
        _directoryInfo = directoryInfo;
    }

    public FolderStorageProvider(string directoryPath, bool isVirtual)
        : this(new DirectoryInfo(directoryPath), isVirtual)
    {
    }

    /// <inheritdoc />
    public string Name => _directoryInfo.Name;

    /// <inheritdoc />
    public string FilePath => _directoryInfo.FullName.Replace('\\', '/');

    /// <inheritdoc />
    public bool IsVirtual => _isVirtual;
    
    /// <inheritdoc />
    public bool IsCompressed => false;
    
    /// <inheritdoc />
    public Stream GetReadStream()
        => new MemoryStream();
    
    /// <inheritdoc />
    public Stream GetWriteStream()
        => new MemoryStream();
    
    /// <inheritdoc />
    public void Rename(string fileName)
        => Move(_directoryInfo.Parent == null ? fileName : Path.Combine(_directoryInfo.Parent.FullName, fileName));
    
    /// <inheritdoc />
    public void Relocate(string filePath) => _directoryInfo = new DirectoryInfo(filePath);

    /// <inheritdoc />
    public void Move(string filePath)
    {
        CheckDispose();
        try
        {
            _lock.Wait();
            // Refuses to move onto an existing directory. On a case-insensitive file system a name differing only in
            // case finds the directory itself, which is listed under its current name.
            if (Directory.Exists(filePath) && !Directory.EnumerateDirectories(Path.GetDirectoryName(Path.GetFullPath(filePath))!, Path.GetFileName(filePath)).Contains(_directoryInfo.FullName))
                throw new IOException("Target directory already exists.");
            
            // Made absolute after the existence check, so the case comparison and the new
            // DirectoryInfo use a full path.
            filePath = Path.GetFullPath(filePath);
            string from = _directoryInfo.FullName, to = filePath;
            // A target whose name matches the current one ignoring case goes through a "___TEMP"
            // sibling first. For example, Data to data becomes Data___TEMP and then data. If the
            // second move throws, the folder keeps the temporary name.
            if (_directoryInfo.Name.Equals(Path.GetFileName(filePath), StringComparison.OrdinalIgnoreCase))
            {
                var moveTo = from + "___TEMP";
                Directory.Move(from, moveTo);
                from = moveTo;
            }

            Directory.Move(from, to);
            _directoryInfo = new DirectoryInfo(to);
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <inheritdoc />
    public void Delete()
    {
        CheckDispose();
        try
        {
            _lock.Wait();
            // Deleting a directory that no longer exists does nothing.
            if (!Directory.Exists(_directoryInfo.FullName))
                return;
            
            // The recursive delete removes all files and subdirectories along with the directory.
            _directoryInfo.Delete(true);
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        if (_disposed)
            return;
        // Set before waiting, so calls that arrive during Dispose fail CheckDispose instead of
        // queueing.
        _disposed = true;

        // Blocks until any Move or Delete in progress has released the slot before the semaphore
        // is disposed.
        _lock.Wait();
        _lock.Release();
        _lock.Dispose();
    }
    
    private void CheckDispose()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
    }
}
