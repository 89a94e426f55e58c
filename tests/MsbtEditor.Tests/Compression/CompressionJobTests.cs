/*
 * Tests zstd-compressed ".zs" files opened through FileDataFactory. Each test compresses its
 * content with ZstdSharp, writes it under the archive environment's app root, and opens it from
 * there. A compressed image and a compressed archive must be recognized by their decompressed
 * content. Raw reads and writes must work on the stored compressed bytes, while non-raw ones see
 * and replace the decompressed content. Compressed content that no provider takes must stay a
 * plain system file.
 */
using MsbtEditor.App;
using MsbtEditor.Core;
using MsbtEditor.Editors;
using MsbtEditor.Providers;
using MsbtEditor.Tests.Providers.Archives;
using ZstdSharp;

namespace MsbtEditor.Tests.Compression;

public sealed class CompressionJobTests : IDisposable
{
    /// <summary>
    /// The eight-byte PNG signature followed by three filler bytes, enough for the image provider
    /// to take it.
    /// </summary>
    private static readonly byte[] Png = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3];
    private readonly ArchiveEnvironment _env = new();
    private readonly FileDataFactory _factory;

    public CompressionJobTests()
    {
        var images = new ImageFileDataProvider(_env.Paths, Fake<IFileIconProvider>.Create(), Fake<IMediaViewerProvider>.Create());
        // The image provider is asked before the environment's archive providers, with the system
        // file provider as the fallback when none match.
        _factory = new FileDataFactory([images, .. _env.Providers], new SystemFileDataProvider());
    }

    [Fact]
    public async Task CompressedImage_OpensAsCompressedImage_AndTheViewerGetsTheDecompressedBytes()
    {
        using var file = Open("a.png.zs", Png);

        // The "(Decompressed)" export and import actions are offered on this flag.
        Assert.True(file.IsCompressed);
        // The viewer's content path must hold the uncompressed PNG bytes, not the stored zstd
        // bytes.
        Assert.Equal(Png, await File.ReadAllBytesAsync(await Assert.IsAssignableFrom<MediaFileData>(file).GetContentPath()));
    }

    [Fact]
    public async Task Export_RawGivesTheStoredBytes_DecompressedGivesTheContent()
    {
        using var file = Open("a.png.zs", Png);

        // A raw read equals the file on disk, so it returns the compressed bytes unchanged.
        Assert.Equal(await File.ReadAllBytesAsync(file.InternalFilePath), await FileBytes.Read(file, true));
        Assert.Equal(Png, await FileBytes.Read(file, false));
    }

    [Fact]
    public async Task Import_DecompressedIsStoredCompressedAgain_RawIsStoredAsGiven()
    {
        using var file = Open("a.png.zs", Png);
        byte[] changed = [.. Png, 4];

        // A non-raw write is compressed before storing, so decompressing the stored file gives
        // back the changed content.
        await file.Write(new MemoryStream(changed), false);
        Assert.Equal(changed, Decompress(await File.ReadAllBytesAsync(file.InternalFilePath)));

        // A raw write is stored byte for byte. The non-raw read after it shows the stored data is
        // still read as compressed.
        await file.Write(new MemoryStream(Compress(Png)), true);
        Assert.Equal(Compress(Png), await File.ReadAllBytesAsync(file.InternalFilePath));
        Assert.Equal(Png, await FileBytes.Read(file, false));
    }

    [Fact]
    public async Task CompressedArchive_EntriesOpen_AndASavedChangeReopens()
    {
        // Captured inside the using block, so the reopen below happens only after the first
        // archive is disposed.
        var path = "";
        using (var archive = Assert.IsAssignableFrom<ContainerFileData>(Open("a.sarc.zs", ArchiveEnvironment.Build("sarc"))))
        {
            await archive.Init();
            Assert.Equal(ArchiveEnvironment.Text, await ArchiveEnvironment.ReadEntry(archive, "a.txt"));
            // Init has loaded the entries, so Find returns the "a.txt" child; the write then marks
            // the archive for saving.
            await archive.Find(file => file.Name == "a.txt")!.Write(new MemoryStream("changed"u8.ToArray()), false);
            await archive.Save();
            path = archive.InternalFilePath;
        }

        // A fresh storage provider reads only what Save wrote: the entry must hold the new text,
        // and the file must still be compressed.
        using var reopened = Assert.IsAssignableFrom<ContainerFileData>(_factory.Create(new FileStorageProvider(path)));
        await reopened.Init();
        Assert.True(reopened.IsCompressed);
        Assert.Equal("changed"u8.ToArray(), await ArchiveEnvironment.ReadEntry(reopened, "a.txt"));
    }

    [Fact]
    public async Task CompressedContentNoProviderTakes_IsKeptAsStored()
    {
        // The decompressed text matches neither the image nor an archive provider, so the factory
        // falls back.
        using var file = Open("a.bin.zs", "plain"u8.ToArray());

        Assert.IsType<SystemFileDataProvider.SystemFileData>(file);
        // Not flagged as compressed, and a non-raw read equals the stored bytes: the content stays
        // as stored, with no decompression.
        Assert.False(file.IsCompressed);
        Assert.Equal(await File.ReadAllBytesAsync(file.InternalFilePath), await FileBytes.Read(file, false));
    }

    public void Dispose() => _env.Dispose();

    private FileData Open(string name, byte[] content)
    {
        // The name only sets the extension; the content is always written compressed.
        var path = Path.Combine(_env.Paths.AppRoot, name);
        File.WriteAllBytes(path, Compress(content));
        return _factory.Create(new FileStorageProvider(path));
    }

    private static byte[] Compress(byte[] data)
    {
        using var compressor = new Compressor();
        return compressor.Wrap(data).ToArray();
    }

    private static byte[] Decompress(byte[] data)
    {
        using var decompressor = new Decompressor();
        return decompressor.Unwrap(data).ToArray();
    }
}
