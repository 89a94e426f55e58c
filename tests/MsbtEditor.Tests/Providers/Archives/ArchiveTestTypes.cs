/*
 * Archive tests use these helpers to build archives in memory with the library writers, write them
 * into a temporary folder and open them through the app's file data factory. ArchiveEnvironment
 * sets up the SARC, DARC, NARC, RARC and ARC providers over one shared TempPathProvider and hands
 * them to a FileDataFactory, so Open goes through the same detection path the app uses. Build
 * gives each archive kind the same two entries, and ReadEntry reads one entry back by name for
 * comparison with Text or Binary. Dispose releases the temporary paths.
 */
using AeonSake.NintendoTools.FileFormats.Arc;
using AeonSake.NintendoTools.FileFormats.Darc;
using AeonSake.NintendoTools.FileFormats.Narc;
using AeonSake.NintendoTools.FileFormats.Rarc;
using AeonSake.NintendoTools.FileFormats.Sarc;
using MsbtEditor.App;
using MsbtEditor.Core;
using MsbtEditor.Providers;
using MsbtEditor.Tests.Core;

namespace MsbtEditor.Tests.Providers.Archives;

/// <summary>
/// The archive providers over temporary folders, joined by the app's file data factory.
/// </summary>
internal sealed class ArchiveEnvironment : IDisposable
{
    /// <summary>
    /// Expected content of "dir/a.txt" in every archive that Build writes, compared against
    /// ReadEntry results.
    /// </summary>
    public static readonly byte[] Text = "hello"u8.ToArray();
    /// <summary>
    /// Expected content of "b.bin"; its ".bin" extension is what the alignment rule set up in the
    /// constructor applies to.
    /// </summary>
    public static readonly byte[] Binary = [1, 2, 3];

    /// <summary>
    /// Only the SARC and DARC providers take a config, so checkAlignment has no effect on the NARC,
    /// RARC or ARC providers.
    /// </summary>
    public ArchiveEnvironment(bool checkAlignment = false)
    {
        // One icon fake is shared by all providers, while Actions and Dialogs are exposed as
        // properties so tests can reach the same instances the providers hold.
        var icons = Fake<IFileIconProvider>.Create();
        Actions = Fake<IFileBrowserContextActionProvider>.Create();
        Dialogs = Fake<IDialogService>.Create();
        // ".bin" entries want 0x80, which the test archives, written with the default 4, do not have.
        var sarcConfig = new SarcConfig { CheckAlignment = checkAlignment };
        sarcConfig.Alignment.Add(".bin", 0x80);
        var darcConfig = new DarcConfig { CheckAlignment = checkAlignment };
        darcConfig.Alignment.Add(".bin", 0x80);
        // Every provider gets the same Paths instance, so all temporary files sit under one root
        // that Dispose releases.
        Providers =
        [
            new SarcFileDataProvider(new FixedConfigProvider<SarcConfig>(sarcConfig), icons, Actions, Dialogs, Paths),
            new DarcFileDataProvider(new FixedConfigProvider<DarcConfig>(darcConfig), icons, Actions, Dialogs, Paths),
            new NarcFileDataProvider(icons, Paths),
            new RarcFileDataProvider(icons, Paths),
            new ArcFileDataProvider(icons, Paths),
        ];
        // The factory gets the archive providers plus a SystemFileDataProvider, and Open relies on
        // it to pick the provider that matches the written bytes.
        Factory = new FileDataFactory(Providers, new SystemFileDataProvider());
    }

    /// <summary>
    /// The property initializer runs before the constructor body, so Paths already exists when the
    /// providers are built.
    /// </summary>
    public TempPathProvider Paths { get; } = new();
    public IFileDataProvider[] Providers { get; }
    public IFileDataFactory Factory { get; }
    public IFileBrowserContextActionProvider Actions { get; }
    public IDialogService Dialogs { get; }

    /// <summary>
    /// Writes the archive to disk and opens it through the factory.
    /// </summary>
    public ContainerFileData Open(string kind, byte[]? data = null)
    {
        // The extension follows the kind, and each call reuses the same name, so a second Open in
        // one environment overwrites the earlier file.
        var path = Path.Combine(Paths.AppRoot, "test." + kind);
        // Passing data lets a test open altered or broken bytes under the same name; with null,
        // the archive from Build is written.
        File.WriteAllBytes(path, data ?? Build(kind));
        // The cast throws if the factory returns anything other than a ContainerFileData, for
        // example when no archive provider accepts the bytes.
        return (ContainerFileData)Factory.Create(new FileStorageProvider(path));
    }

    /// <summary>
    /// An archive of the kind holding "dir/a.txt" (Text) and "b.bin" (Binary), written by the library.
    /// </summary>
    public static byte[] Build(string kind)
    {
        using var stream = new MemoryStream();
        // A kind that matches no case writes nothing, so an empty array is returned.
        switch (kind)
        {
            case "sarc":
                new SarcFileWriter().Write(new SarcFile { Files = [new() { Name = "dir/a.txt", Data = Text }, new() { Name = "b.bin", Data = Binary }] }, stream);
                break;
            case "darc":
                new DarcFileWriter().Write(new DarcFile { Content = [new DarcDirectoryNode { Name = "dir", Children = [new DarcFileNode { Name = "a.txt", Data = Text }] }, new DarcFileNode { Name = "b.bin", Data = Binary }] }, stream);
                break;
            case "narc":
                new NarcFileWriter().Write(new NarcFile { Content = [new NarcDirectoryNode { Name = "dir", Children = [new NarcFileNode { Name = "a.txt", Data = Text }] }, new NarcFileNode { Name = "b.bin", Data = Binary }] }, stream);
                break;
            case "rarc":
                // RARC is the only format here that needs an explicit root directory node; the
                // same two entries go under it as its children.
                new RarcFileWriter().Write(new RarcFile { RootNode = new RarcDirectoryNode { Name = "root", Children = [new RarcDirectoryNode { Name = "dir", Children = [new RarcFileNode { Name = "a.txt", Data = Text }] }, new RarcFileNode { Name = "b.bin", Data = Binary }] } }, stream);
                break;
            case "arc":
                new ArcFileWriter().Write(new ArcFile { Content = [new ArcDirectoryNode { Name = "dir", Children = [new ArcFileNode { Name = "a.txt", Data = Text }] }, new ArcFileNode { Name = "b.bin", Data = Binary }] }, stream);
                break;
        }
        return stream.ToArray();
    }

    /// <summary>
    /// Content of the loaded entry with the given name.
    /// </summary>
    public static Task<byte[]> ReadEntry(ContainerFileData archive, string name) => FileBytes.Read(archive.Find(file => file.Name == name)!, false);

    /// <summary>
    /// Releases the temporary paths that were created for the written archives.
    /// </summary>
    public void Dispose() => Paths.Dispose();
}
