namespace MsbtEditor.Core;

/// <summary>
/// Stream over another stream that calls a callback once, on first dispose, before the inner
/// stream is disposed (unless leaveOpen is set).
/// </summary>
public sealed class WrappedStream<T> : Stream where T : Stream
{
    private readonly T _stream;
    private readonly Action<T> _onDispose;
    private readonly bool _leaveOpen;
    private bool _disposed;

    public WrappedStream(T stream, Action<T> onDispose, bool leaveOpen = false)
    {
        _stream = stream;
        _onDispose = onDispose;
        _leaveOpen = leaveOpen;
    }

    /// <inheritdoc />
    public override bool CanRead => _stream.CanRead;

    /// <inheritdoc />
    public override bool CanSeek => _stream.CanSeek;

    /// <inheritdoc />
    public override bool CanWrite => _stream.CanWrite;

    /// <inheritdoc />
    public override long Length => _stream.Length;

    /// <inheritdoc />
    public override long Position
    {
        get => _stream.Position;
        set => _stream.Position = value;
    }

    /// <inheritdoc />
    public override void Flush() => _stream.Flush();

    /// <inheritdoc />
    public override int Read(byte[] buffer, int offset, int count) => _stream.Read(buffer, offset, count);

    /// <inheritdoc />
    public override long Seek(long offset, SeekOrigin origin) => _stream.Seek(offset, origin);

    /// <inheritdoc />
    public override void SetLength(long value) => _stream.SetLength(value);

    /// <inheritdoc />
    public override void Write(byte[] buffer, int offset, int count) => _stream.Write(buffer, offset, count);

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        // Close followed by a using disposes twice; the callback releases a lock, so it runs once.
        if (disposing && !_disposed)
        {
            _disposed = true;
            _onDispose(_stream);
            if (!_leaveOpen)
                _stream.Dispose();
        }

        base.Dispose(disposing);
    }
}
