using AeonSake.NintendoTools.FileFormats.Arc;
using MsbtEditor.Core;

namespace MsbtEditor.Providers;

/// <summary>
/// Container for a U8 (ARC) archive: its entries are unpacked to a temporary folder on load and
/// packed back into the archive on save.
/// </summary>
/// <param name="fileFactory">Factory for creating file data instances.</param>
/// <param name="filePathProvider">Provides access to local container file paths.</param>
/// <param name="storageProvider">Provides access to a readable and optionally writable file.</param>
/// <param name="parent">Optional container for this file.</param>
internal sealed class ArcFileData(IFileDataFactory fileFactory, IFilePathProvider filePathProvider, IStorageProvider storageProvider, ContainerFileData? parent) : ContainerFileData(filePathProvider, storageProvider, parent)
{
    private static readonly ArcFileReader Reader = new();
    private static readonly ArcFileWriter Writer = new();
    private readonly IFilePathProvider _filePathProvider = filePathProvider;

    /// <inheritdoc />
    protected override async Task<List<FileData>> LoadChildren()
    {
        await using var readStream = GetReadStream();
        return await BuildFiles(Reader.Read(readStream).Content, GetTempDir());
    }

    /// <inheritdoc />
    protected override async Task InternalSave()
    {
        var model = new ArcFile { Content = await BuildNodes(Children) };
        await using var writeStream = GetWriteStream();
        Writer.Write(model, writeStream);
    }

    private async Task<List<FileData>> BuildFiles(List<IArcNode> nodes, string path)
    {
        var files = new FileData[nodes.Count];
        // Each result goes to its own index, so the child order matches the archive order.
        await Parallel.ForAsync(0, files.Length, async (i, _) =>
        {
            var node = nodes[i];
            var filePath = GetEntryPath(path, node.Name);
            if (node is ArcFileNode fileNode)
            {
                var provider = new FileStorageProvider(filePath, true);
                await using var writeStream = provider.GetWriteStream();
                writeStream.Write(fileNode.Data);
                // Closed before the factory reads the file back.
                writeStream.Close();
                files[i] = fileFactory.Create(provider);
            }
            else if (node is ArcDirectoryNode directoryNode)
            {
                Directory.CreateDirectory(filePath);
                files[i] = new FolderFileData(await BuildFiles(directoryNode.Children, filePath), _filePathProvider, filePath);
            }
        });

        return files.ToList();
    }

    /// <summary>
    /// Rejects entry names that resolve outside the base folder, so unpacking stays in the temp folder.
    /// </summary>
    private static string GetEntryPath(string basePath, string name)
    {
        var fullBase = Path.TrimEndingDirectorySeparator(Path.GetFullPath(basePath));
        if (!Path.GetFullPath(Path.Combine(fullBase, name)).StartsWith(fullBase + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            throw new InvalidDataException($"Invalid entry name {name}.");
        return Path.Combine(basePath, name);
    }

    private static async Task<List<IArcNode>> BuildNodes(IReadOnlyList<FileData> files)
    {
        var nodes = new IArcNode[files.Count];
        await Parallel.ForAsync(0, files.Count, async (i, token) =>
        {
            var file = files[i];
            if (file is FolderFileData folder)
            {
                nodes[i] = new ArcDirectoryNode { Name = file.Name, Children = await BuildNodes(folder.Children) };
                return;
            }

            // Saved first, so the bytes read back include pending edits.
            await file.Save();
            nodes[i] = new ArcFileNode { Name = file.Name, Data = await File.ReadAllBytesAsync(file.InternalFilePath, token) };
        });

        return nodes.ToList();
    }
}
