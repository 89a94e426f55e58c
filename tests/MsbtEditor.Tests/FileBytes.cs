using MsbtEditor.Core;

namespace MsbtEditor.Tests;

/// <summary>
/// Reads a file's content into bytes for the tests to compare.
/// </summary>
internal static class FileBytes
{
    /// <summary>
    /// The file's content; raw gives the bytes as stored, before any decompression.
    /// </summary>
    public static async Task<byte[]> Read(FileData file, bool raw)
    {
        using var stream = new MemoryStream();
        await file.Read(stream, raw);
        return stream.ToArray();
    }
}
