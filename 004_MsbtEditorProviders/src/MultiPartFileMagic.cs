using AeonSake.BinaryTools.Streams;

namespace MsbtEditor.Providers;

/// <summary>
/// Implementation of a multiple part file magic.
/// </summary>
/// <param name="magic1">File magic.</param>
/// <param name="magic2">Other file magic.</param>
/// <param name="offset">Magic offset.</param>
/// <param name="skipCount">Bytes to skip to find the other file magic.</param>
internal sealed class MultiPartFileMagic(ReadOnlyMemory<byte> magic1, ReadOnlyMemory<byte> magic2, int offset, int skipCount) : IFileMagic
{
    /// <summary>
    /// Creates a new instance of the <see cref="MultiPartFileMagic"/> class.
    /// </summary>
    /// <param name="magic1">File magic.</param>
    /// <param name="magic2">Other file magic.</param>
    /// <param name="skipCount">Bytes to skip to find the other file magic.</param>
    public MultiPartFileMagic(ReadOnlyMemory<byte> magic1, ReadOnlyMemory<byte> magic2, int skipCount) : this(magic1, magic2, 0, skipCount)
    { }
    
    /// <summary>
    /// Creates a new instance of the <see cref="MultiPartFileMagic"/> class.
    /// </summary>
    /// <param name="magic1">File magic.</param>
    /// <param name="magic2">Other file magic.</param>
    /// <param name="offset">Magic offset.</param>
    /// <param name="skipCount">Bytes to skip to find the other file magic.</param>
    public MultiPartFileMagic(ReadOnlySpan<byte> magic1, ReadOnlySpan<byte> magic2, int offset, int skipCount) : this((ReadOnlyMemory<byte>)magic1.ToArray(), (ReadOnlyMemory<byte>)magic2.ToArray(), offset, skipCount)
    { }
    
    /// <summary>
    /// Creates a new instance of the <see cref="MultiPartFileMagic"/> class.
    /// </summary>
    /// <param name="magic1">File magic.</param>
    /// <param name="magic2">Other file magic.</param>
    /// <param name="skipCount">Bytes to skip to find the other file magic.</param>
    public MultiPartFileMagic(ReadOnlySpan<byte> magic1, ReadOnlySpan<byte> magic2, int skipCount) : this(magic1, magic2, 0, skipCount)
    { }
    
    /// <inheritdoc />
    public bool IsMatch(Stream stream)
    {
        var position = stream.Position;
        // Like the single magic, the offset counts from the current position.
        stream.Seek(offset, SeekOrigin.Current);
    
        var result = stream.Match(magic1.Span);
        if (result)
        {
            // After the first magic the stream is already past it, so skipCount counts from the
            // end of magic1, not from its start.
            stream.Seek(skipCount, SeekOrigin.Current);
            // The second magic is only tested when the first one matched.
            result = stream.Match(magic2.Span);
        }
        
        // The position is restored whether or not either part matched.
        stream.Seek(position, SeekOrigin.Begin);
        return result;
    }
}
