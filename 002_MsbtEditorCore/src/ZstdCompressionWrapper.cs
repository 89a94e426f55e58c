using ZstdSharp;

namespace MsbtEditor.Core;

/// <summary>
/// Zstandard storage: reads give the decompressed content, and a write is compressed into the inner
/// provider when its stream is disposed.
/// </summary>
public sealed class ZstdCompressionWrapper(IStorageProvider provider) : CompressionWrapper(provider)
{
    private static readonly byte[] Magic = [0x28, 0xB5, 0x2F, 0xFD];

    /// <summary>
    /// Whether the stored bytes start with the Zstandard frame magic.
    /// </summary>
    public static bool IsMatch(IStorageProvider provider)
    {
        using var stream = provider.GetReadStream();
        Span<byte> magic = stackalloc byte[Magic.Length];
        return stream.ReadAtLeast(magic, magic.Length, false) == magic.Length && magic.SequenceEqual(Magic);
    }

    /// <inheritdoc/>
    public override Stream GetReadStream()
    {
        // Decompressed into memory, since readers seek.
        using var stream = Provider.GetReadStream();
        using var decompressor = new DecompressionStream(stream);
        var result = new MemoryStream();
        decompressor.CopyTo(result);
        result.Position = 0;
        return result;
    }

    /// <inheritdoc/>
    public override Stream GetWriteStream() => new WrappedStream<MemoryStream>(new MemoryStream(), data =>
    {
        using var stream = Provider.GetWriteStream();
        using var compressor = new CompressionStream(stream);
        data.WriteTo(compressor);
    });
}
