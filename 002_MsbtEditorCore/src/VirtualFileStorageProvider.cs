namespace MsbtEditor.Core;

/// <summary>
/// File held entirely in memory. FilePath is "virtual:/" plus the name, and nothing is written to
/// disk.
/// </summary>
public sealed class VirtualFileStorageProvider : IStorageProvider
{
    private readonly SemaphoreSlim _lock;
    
    private MemoryStream _data;
    private bool _disposed;
    
    public VirtualFileStorageProvider(string fileName, byte[] data)
    {
        _lock = new SemaphoreSlim(1, 1);
        _data = new MemoryStream(data);
        Name = fileName;
    }

    /// <inheritdoc />
    public string Name { get; private set; }

    /// <inheritdoc />
    public string FilePath => "virtual:/" + Name;

    /// <inheritdoc />
    public bool IsVirtual => true;
    
    /// <inheritdoc />
    public bool IsCompressed => false;

    /// <inheritdoc />
    public Stream GetReadStream()
    {
        CheckDispose();
        
        try
        {
            _lock.Wait();
            // Rewinds so that every read starts at byte 0, however far a previous reader got.
            _data.Seek(0, SeekOrigin.Begin);
            return new WrappedStream<MemoryStream>(_data, _ => _lock.Release(), true);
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
        
        _lock.Wait();
        // New content replaces the old only when the write stream is disposed. The lock is held
        // until then.
        return new WrappedStream<MemoryStream>(new MemoryStream(), stream =>
        {
            // The old buffer is disposed only at the swap, so it stays intact while the write is
            // in progress.
            // An empty buffer means nothing was written (a failed save): the old content stays,
            // as FileStorageProvider keeps its file.
            if (stream.Length > 0)
            {
                _data.Dispose();
                _data = stream;
            }
            _lock.Release();
        }, true);
    }

    /// <inheritdoc />
    public void Rename(string fileName)
    {
        CheckDispose();
        Name = fileName;
    }

    /// <inheritdoc />
    public void Relocate(string filePath)
    {
        // Nothing is stored on disk, so there is no path to follow.
    }

    /// <inheritdoc />
    public void Move(string filePath)
    {
        CheckDispose();
        // Only the file name is kept, so "a/b/c.msbt" becomes "c.msbt".
        Name = Path.GetFileName(filePath);
    }

    /// <inheritdoc />
    public void Delete()
    {
        CheckDispose();
        // Deleting leaves an empty buffer. Name is kept and later reads return no bytes. Waits for
        // any open stream to be released first.
        _lock.Wait();
        _data.Dispose();
        _data = new MemoryStream();
        _lock.Release();
    }

    /// <inheritdoc />
    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        
        // Waits for any open stream to be released before the data and semaphore are disposed.
        _lock.Wait();
        _data.Dispose();
        _lock.Release();
        _lock.Dispose();
    }

    private void CheckDispose()
        => ObjectDisposedException.ThrowIf(_disposed, this);
}
