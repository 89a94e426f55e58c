using AeonSake.BinaryTools.Streams;

namespace MsbtEditor.Providers;

/// <summary>
/// Implementation of a file magic.
/// </summary>
/// <param name="magic">File magic.</param>
/// <param name="offset">File magic offset.</param>
internal sealed class FileMagic(ReadOnlyMemory<byte> magic, int offset) : IFileMagic
{
    /// <summary>
    /// Creates a new instance of the <see cref="FileMagic"/> class.
    /// </summary>
    /// <param name="magic">File magic.</param>
    public FileMagic(ReadOnlyMemory<byte> magic) : this(magic, 0)
    { }
    
    /// <summary>
    /// Creates a new instance of the <see cref="FileMagic"/> class.
    /// </summary>
    /// <param name="magic">File magic.</param>
    /// <param name="offset">Magic offset.</param>
    public FileMagic(ReadOnlySpan<byte> magic, int offset) : this((ReadOnlyMemory<byte>)magic.ToArray(), offset)
    { }
    
    /// <summary>
    /// Creates a new instance of the <see cref="FileMagic"/> class.
    /// </summary>
    /// <param name="magic">File magic.</param>
    public FileMagic(ReadOnlySpan<byte> magic) : this(magic, 0)
    { }
    
    /// <inheritdoc />
    public bool IsMatch(Stream stream)
    {
        var position = stream.Position;
        // The offset is relative to the current position, not to the start of the stream.
        stream.Seek(offset, SeekOrigin.Current);
    
        var result = stream.Match(magic.Span);
        
        // The position is always restored, so several magics can be tested one after another on
        // the same stream.
        stream.Seek(position, SeekOrigin.Begin);
        return result;
    }
}
