/*
 * Base for storage providers that add compression over another provider. Subclasses supply the
 * read and write streams. Name, path, rename, move, relocate and delete pass straight through to
 * the wrapped provider, and IsCompressed is always true. Disposing also disposes the inner
 * provider, unless Unwrap has handed it back first.
 */
namespace MsbtEditor.Core;

public abstract class CompressionWrapper : IStorageProvider, IDisposable
{
    private readonly IStorageProvider _provider;
    /// <summary>
    /// Set once Unwrap runs, and never cleared afterwards.
    /// </summary>
    private bool _unwrapped = false;
    private bool _disposed = false;
    
    protected CompressionWrapper(IStorageProvider provider)
    {
        _provider = provider;
    }

    /// <inheritdoc/>
    public string Name => _provider.Name;

    /// <inheritdoc/>
    public string FilePath => _provider.FilePath;

    /// <inheritdoc/>
    public bool IsVirtual => _provider.IsVirtual;

    /// <inheritdoc/>
    public bool IsCompressed => true;

    /// <inheritdoc/>
    public abstract Stream GetReadStream();

    /// <inheritdoc/>
    public abstract Stream GetWriteStream();

    /// <inheritdoc/>
    public void Rename(string fileName) => _provider.Rename(fileName);

    /// <inheritdoc/>
    public void Move(string filePath) => _provider.Move(filePath);

    /// <inheritdoc/>
    public void Relocate(string filePath) => _provider.Relocate(filePath);
    
    /// <inheritdoc/>
    public void Delete() => _provider.Delete();

    /// <inheritdoc/>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected IStorageProvider Provider => _provider;
    
    /// <summary>
    /// Hands the inner provider to the caller, who then owns it: a later Dispose of this wrapper
    /// leaves it open.
    /// </summary>
    public IStorageProvider Unwrap()
    {
        _unwrapped = true;
        return _provider;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
            return;
        _disposed = true;

        if (disposing && !_unwrapped)
            _provider.Dispose();
    }
}
