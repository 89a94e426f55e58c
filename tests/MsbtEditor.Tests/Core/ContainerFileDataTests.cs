/*
 * Tests ContainerFileData through FolderFileData and the PackContainer test archive. Children load
 * once even when Init runs concurrently, and load again on Reload. Renaming folders keeps the
 * paths of the files below them valid. Saving writes children before their container, and
 * unloading detaches a file. Modified flags rise and clear through nested containers. A write
 * inside a folder leaves the folder unmodified, while one inside an archive marks it. Raw reads
 * and writes bypass a GZip wrapper. ReadText and Unzip decode the bytes the tests read back.
 */
using System.IO.Compression;
using System.Text;
using MsbtEditor.Core;

namespace MsbtEditor.Tests.Core;

public class ContainerFileDataTests
{
    /// <summary>
    /// Archive whose content is its children's content joined; it logs its name when written.
    /// </summary>
    private sealed class PackContainer(IFilePathProvider paths, IStorageProvider provider, List<FileData> entries, List<string> saveLog)
        : ContainerFileData(paths, provider, null)
    {
        /// <summary>
        /// Hands back the same entry list on every load, so the pack always holds the children
        /// given to its constructor.
        /// </summary>
        protected override Task<List<FileData>> LoadChildren() => Task.FromResult(entries);

        /// <summary>
        /// Logs its name before writing, so the log shows whether the children were saved first.
        /// The pack's content is each child's decompressed content, appended in order.
        /// </summary>
        protected override async Task InternalSave()
        {
            saveLog.Add(Name);
            await using var stream = GetWriteStream();
            foreach (var child in Children)
                await child.Read(stream, false);
        }
    }

    private sealed class GZipWrapper(IStorageProvider provider) : CompressionWrapper(provider)
    {
        /// <summary>
        /// Decompresses the underlying stored bytes on read and compresses them on write, so only a
        /// raw access sees the GZip data.
        /// </summary>
        public override Stream GetReadStream() => new GZipStream(Provider.GetReadStream(), CompressionMode.Decompress);
        public override Stream GetWriteStream() => new GZipStream(Provider.GetWriteStream(), CompressionLevel.Fastest);
    }

    private static async Task<string> ReadText(FileData file, bool raw)
    {
        var bytes = await FileBytes.Read(file, raw);
        // Raw bytes are still GZip data, so they are unzipped before being decoded as text.
        return Encoding.UTF8.GetString(raw ? Unzip(bytes) : bytes);
    }

    private static byte[] Unzip(byte[] data)
    {
        var output = new MemoryStream();
        new GZipStream(new MemoryStream(data), CompressionMode.Decompress).CopyTo(output);
        return output.ToArray();
    }

    [Fact]
    public async Task Init_LoadsChildrenOnce_ReloadLoadsThemAgain()
    {
        using var paths = new TempPathProvider();
        var dir = paths.CreateTempDir().FullName;
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        File.WriteAllText(Path.Combine(dir, "a.msbt"), "a");
        File.WriteAllText(Path.Combine(dir, "sub", "b.msbt"), "b");
        var factory = new TestLeafFactory();
        using var folder = new FolderFileData(factory, paths, dir);

        // Two concurrent Inits must load the children only once; the factory's Created count
        // checks that.
        await Task.WhenAll(folder.Init(), folder.Init());
        var loaded = folder.FindAll().ToList();
        // A file added after loading must stay invisible to a repeated Init, which keeps the
        // already loaded children.
        File.WriteAllText(Path.Combine(dir, "c.msbt"), "c");
        await folder.Init();

        // Two leaves, a.msbt and b.msbt, created once across all three Init calls.
        Assert.Equal(2, factory.Created);
        Assert.Equal(loaded, folder.FindAll());
        var b = folder.Find(f => f.Name == "b.msbt")!;
        // GetFilePath joins the folder's path and the nested names with forward slashes.
        Assert.Equal(folder.InternalFilePath + "/sub/b.msbt", b.GetFilePath());

        await folder.Reload();

        // Reload creates a, b and the new c from scratch: 2 earlier plus 3 gives 5.
        Assert.Equal(5, factory.Created);
        Assert.Equal(3, folder.FindAll(f => f is TestLeafFile).Count());
        // The old b instance is replaced by a new one and no longer belongs to the folder.
        Assert.False(folder.Contains(b));
    }

    [Fact]
    public async Task RenamingAFolder_KeepsTheFilesAndFoldersBelowItReachable()
    {
        using var paths = new TempPathProvider();
        var dir = paths.CreateTempDir().FullName;
        Directory.CreateDirectory(Path.Combine(dir, "sub", "inner"));
        File.WriteAllText(Path.Combine(dir, "sub", "inner", "b.msbt"), "b");
        using var folder = new FolderFileData(new TestLeafFactory(), paths, dir);
        await folder.Init();
        var b = folder.Find(f => f.Name == "b.msbt")!;

        // Both folders are renamed after b was found. b's path must follow both renames, and its
        // content must still be readable.
        await folder.Find(f => f.Name == "sub")!.Rename("sub2");
        await folder.Find(f => f.Name == "inner")!.Rename("inner2");

        // InternalFilePath uses forward slashes, so the Windows-style temp dir is normalised
        // before comparing.
        Assert.Equal(dir.Replace('\\', '/') + "/sub2/inner2/b.msbt", b.InternalFilePath);
        var content = new MemoryStream();
        await b.Read(content, false);
        Assert.Equal("b"u8.ToArray(), content.ToArray());
    }

    [Fact]
    public async Task Save_WritesChildrenThenContainer_OnlyWhenModified()
    {
        using var paths = new TempPathProvider();
        var log = new List<string>();
        var a = new TestLeafFile(new VirtualFileStorageProvider("a", "A"u8.ToArray()), log);
        var b = new TestLeafFile(new VirtualFileStorageProvider("b", "B"u8.ToArray()), log);
        using var pack = new PackContainer(paths, new VirtualFileStorageProvider("pack", []), [a, b], log);
        await pack.Init();

        // Nothing is modified yet, so Save writes nothing and logs nothing.
        await pack.Save();
        Assert.Empty(log);

        // Writing to a child marks its container modified.
        await b.Write(new MemoryStream("B2"u8.ToArray()), false);
        Assert.True(pack.IsModified);
        await pack.Save();

        // Both children log before the pack, so children are saved before the container. The
        // pack's content "AB2" joins A with b's new bytes.
        Assert.Equal(["a", "b", "pack"], log);
        Assert.False(pack.IsModified);
        Assert.Equal("AB2", Encoding.UTF8.GetString(await FileBytes.Read(pack, false)));
    }

    [Fact]
    public async Task Unload_DetachesFromParentAndReleasesFile()
    {
        using var paths = new TempPathProvider();
        var a = new TestLeafFile(new VirtualFileStorageProvider("a", [1]));
        var b = new TestLeafFile(new VirtualFileStorageProvider("b", [2]));
        using var folder = new FolderFileData([a, b], paths, paths.AppRoot);

        a.Unload();

        Assert.Same(b, Assert.Single(folder.Children));
        Assert.Null(a.Parent);
        Assert.Same(folder, b.Parent);
        // Unload releases a's storage, so any later read throws ObjectDisposedException.
        await Assert.ThrowsAsync<ObjectDisposedException>(() => a.Read(Stream.Null, false));
    }

    [Fact]
    public async Task SavingTheLastModifiedChild_ClearsItsFolders()
    {
        using var paths = new TempPathProvider();
        var a = new TestLeafFile(new VirtualFileStorageProvider("a", [1]));
        var b = new TestLeafFile(new VirtualFileStorageProvider("b", [2]));
        using var inner = new FolderFileData([a, b], paths, paths.AppRoot);
        using var outer = new FolderFileData([inner], paths, paths.AppRoot);
        a.IsModified = b.IsModified = true;

        await a.Save();
        // b is still unsaved, so saving a leaves the outer folder modified.
        Assert.True(outer.IsModified);
        await b.Save();

        // Saving the last modified child clears the flag on every folder above it.
        Assert.False(inner.IsModified);
        Assert.False(outer.IsModified);
    }

    [Fact]
    public async Task Write_LeavesAnArchiveToSave_NotAFolderOnDisk()
    {
        using var paths = new TempPathProvider();
        var a = new TestLeafFile(new VirtualFileStorageProvider("a", [1]));
        using var folder = new FolderFileData([a], paths, paths.AppRoot);
        var b = new TestLeafFile(new VirtualFileStorageProvider("b", [1]));
        // b sits in a folder nested inside the pack, so its write has to reach the archive through
        // that folder.
        using var archive = new PackContainer(paths, new VirtualFileStorageProvider("p", []), [new FolderFileData([b], paths, paths.AppRoot)], []);
        await archive.Init();

        await a.Write(new MemoryStream([2]), false);
        await b.Write(new MemoryStream([2]), false);

        // A folder's child saves to its own file, so the folder stays unmodified. The archive,
        // which stores b inside itself, must be saved.
        Assert.False(folder.IsModified);
        Assert.True(archive.IsModified);
    }

    [Fact]
    public async Task ReadWrite_RawBypassesCompression()
    {
        var stored = new MemoryStream();
        // leaveOpen keeps the stored stream usable after disposing the GZipStream flushes the
        // compressed data into it.
        await using (var zip = new GZipStream(stored, CompressionLevel.Fastest, true))
            zip.Write("text"u8);
        using var file = new TestLeafFile(new GZipWrapper(new VirtualFileStorageProvider("f.gz", stored.ToArray())));

        // A raw read returns the GZip bytes exactly as stored.
        Assert.Equal(stored.ToArray(), await FileBytes.Read(file, true));
        Assert.Equal("text", await ReadText(file, false));

        await file.Write(new MemoryStream("new"u8.ToArray()), false);
        // A non-raw write is compressed on its way in, so the raw bytes must be unzipped to read
        // "new".
        Assert.Equal("new", await ReadText(file, true));
    }
}
