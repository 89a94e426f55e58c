// Stand-in for AeonSake.BinaryTools.Streams (no registry serves it).
namespace AeonSake.BinaryTools.Streams;

public static class StreamExtensions
{
    /// <summary>Whether the next bytes equal magic; on a match the position is left after them.</summary>
    public static bool Match(this Stream stream, ReadOnlySpan<byte> magic)
    {
        Span<byte> buffer = stackalloc byte[magic.Length];
        return stream.ReadAtLeast(buffer, magic.Length, false) == magic.Length && buffer.SequenceEqual(magic);
    }

    /// <summary>Whether the next bytes equal magic; the position is restored either way.</summary>
    public static bool MatchAndReset(this Stream stream, ReadOnlySpan<byte> magic)
    {
        var position = stream.Position;
        var result = stream.Match(magic);
        stream.Position = position;
        return result;
    }
}
