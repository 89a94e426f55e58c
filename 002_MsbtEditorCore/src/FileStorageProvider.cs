/*
 * Storage provider for one file on disk. A single-slot semaphore serializes reads, writes, moves
 * and deletes. A read stream opens the file directly. A write stream collects bytes in memory and
 * copies them to the file only when the callback handed to WrappedStream runs. Each stream's
 * callback releases the lock. Move and Rename swap the tracked FileInfo so later calls follow the
 * file, and FilePath always reports forward slashes.
 */
namespace MsbtEditor.Core;

public sealed class FileStorageProvider : IStorageProvider
{
    private readonly bool _isVirtual;
    /// <summary>
    /// Count 1 makes this a mutex. A second stream request blocks until the first stream's callback
    /// releases the slot, so close each stream before opening another on the same thread.
    /// </summary>
    private readonly SemaphoreSlim _lock;
    
    /// <summary>
    /// Replaced by Move and Relocate; Relocate only repoints it and touches nothing on disk.
    /// </summary>
    private FileInfo _fileInfo;
    private bool _disposed;
    
    public FileStorageProvider(FileInfo fileInfo, bool isVirtual)
    {
        _isVirtual = isVirtual;
        _lock = new SemaphoreSlim(1, 1);

        _fileInfo = fileInfo;
    }

    public FileStorageProvider(string filePath, bool isVirtual = false)
        : this(new FileInfo(filePath), isVirtual)
    {
    }

    /// <inheritdoc />
    public string Name => _fileInfo.Name;

    /// <inheritdoc />
    public string FilePath => _fileInfo.FullName.Replace('\\', '/');

    /// <inheritdoc />
    public bool IsVirtual => _isVirtual;
    
    /// <inheritdoc />
    public bool IsCompressed => false;

    /// <inheritdoc />
    public Stream GetReadStream()
    {
        CheckDispose();
        
        try
        {
            // Wait sits inside the try so that a failing OpenRead, such as a missing file, gives
            // back the slot before the exception is rethrown.
            _lock.Wait();
            return new WrappedStream<FileStream>(_fileInfo.OpenRead(), _ => _lock.Release());
        }
        catch
        {
            _lock.Release();
            throw;
        }
    }
    
    /// <inheritdoc />
    public Stream GetWriteStream()
    {
        CheckDispose();
        
        // The slot stays taken for the whole time the caller writes, until the callback below
        // runs.
        _lock.Wait();
        return new WrappedStream<MemoryStream>(new MemoryStream(), stream =>
        {
            try
            {
                // An empty buffer leaves the file untouched, so a save that wrote nothing does not
                // wipe the existing content. The finally still releases the lock.
                if (stream.Length <= 0)
                    return;

                using var fileStream = _fileInfo.OpenWrite();
                // Rewinds because the caller's writes left the position at the end of the buffer.
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(fileStream);
                // OpenWrite does not truncate, so without SetLength a shorter save would keep old
                // trailing bytes. For example, writing 10 bytes over a 50-byte file would leave
                // bytes 10 to 49 in place.
                fileStream.SetLength(stream.Length);
            }
            finally
            {
                _lock.Release();
            }
        });
    }
    
    /// <inheritdoc />
    public void Rename(string fileName)
        => Move(_fileInfo.Directory == null ? fileName : Path.Combine(_fileInfo.Directory.FullName, fileName));
    
    /// <inheritdoc />
    public void Relocate(string filePath) => _fileInfo = new FileInfo(filePath);

    /// <inheritdoc />
    public void Move(string filePath)
    {
        CheckDispose();
        try
        {
            _lock.Wait();
            // Refuses to overwrite an existing file. On a case-insensitive file system a name differing only in case
            // finds the file itself, which is listed under its current name.
            if (File.Exists(filePath) && !Directory.EnumerateFiles(Path.GetDirectoryName(Path.GetFullPath(filePath))!, Path.GetFileName(filePath)).Contains(_fileInfo.FullName))
                throw new IOException("File already exists.");
            
            // Made absolute after the check, so the case comparison and the new FileInfo use a
            // full path.
            filePath = Path.GetFullPath(filePath);
            string from = _fileInfo.FullName, to = filePath;
            // A target whose name matches the current one ignoring case goes through a ".TEMP"
            // sibling first. For example, a.msbt to A.msbt becomes a.msbt.TEMP and then A.msbt. If
            // the second move throws, the file stays under the .TEMP name and _fileInfo keeps the
            // old path.
            if (_fileInfo.Name.Equals(Path.GetFileName(filePath), StringComparison.OrdinalIgnoreCase))
            {
                var moveTo = from + ".TEMP";
                File.Move(from, moveTo);
                from = moveTo;
            }

            File.Move(from, to);
            _fileInfo = new FileInfo(to);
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
            // Deleting a file that no longer exists does nothing.
            if (!File.Exists(_fileInfo.FullName))
                return;
            
            _fileInfo.Delete();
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
        // Set before waiting, so calls that arrive while Dispose blocks fail CheckDispose instead
        // of queueing on the lock.
        _disposed = true;

        // Waiting first makes Dispose block until any open stream has released the slot, so the
        // semaphore is not disposed under a live stream.
        _lock.Wait();
        _lock.Release();
        _lock.Dispose();
    }

    private void CheckDispose()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
    }
}
