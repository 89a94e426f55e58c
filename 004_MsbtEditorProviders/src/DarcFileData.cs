/*
 * Opens a DARC archive as a folder tree and writes it back. LoadChildren reads the archive and
 * extracts every file entry to disk under a temp directory. It turns directories into folder
 * objects, then keeps the parsed model with its content emptied. InternalSave rebuilds the entry
 * tree from the current children by saving each child and reading its bytes back, then writes the
 * model with the configured alignment table. If LoadChildren never ran, saving does nothing.
 * Alignment settings are looked up by this file's path on every check or save.
 */
using AeonSake.NintendoTools.FileFormats;
using AeonSake.NintendoTools.FileFormats.Darc;
using MsbtEditor.Core;

namespace MsbtEditor.Providers;

/// <summary>
/// Implementation of a Darc container file.
/// </summary>
/// <param name="fileFactory">Factory for creating file data instances.</param>
/// <param name="configProvider">Provides access to container configuration.</param>
/// <param name="filePathProvider">Provides access to local container file paths.</param>
/// <param name="storageProvider">Provides access to a readable and optionally writable file.</param>
/// <param name="parent">Optional container for this file.</param>
internal sealed class DarcFileData(IFileDataFactory fileFactory, IGameConfigProvider<DarcConfig> configProvider, IFilePathProvider filePathProvider, IStorageProvider storageProvider, ContainerFileData? parent) : ContainerFileData(filePathProvider, storageProvider, parent), IAlignedContainerFileData
{
    private static readonly DarcFileReader Reader = new();
    private readonly IFilePathProvider _filePathProvider = filePathProvider;
    /// <summary>
    /// Parsed archive kept between load and save; its Content is empty except while a save is
    /// writing.
    /// </summary>
    private DarcFile? _fileData;
    
    /// <summary>
    /// Checks the alignment of the individual files within this container.
    /// </summary>
    /// <returns>List of alignments.</returns>
    public async Task<List<AlignmentInfo>> CheckAlignment()
    {
        var config = configProvider.CurrentValue.FindMatch(GetFilePath());
        await using var stream = GetReadStream();
        // Checks the bytes currently stored, not any unsaved child edits.
        return DarcFileReader.CheckAlignmentStatic(stream, config.Alignment);
    }

    protected override async Task<List<FileData>> LoadChildren()
    {
        await using var readStream = GetReadStream();
        var model = Reader.Read(readStream);
        var children = await BuildFiles(model.Content, GetTempDir());
        // Entry bytes now live in the extracted files, so the model drops them instead of holding
        // a second copy.
        model.Content = [];

        _fileData = model;
        return children;
    }

    protected override async Task InternalSave()
    {
        var model = _fileData;
        if (model is null)
        {
            return;
        }
        
        var config = configProvider.CurrentValue.FindMatch(GetFilePath());
        // Runs before anything is written, so an invalid entry aborts the save before the write
        // stream is opened.
        if (config.CheckAlignment)
        {
            await using var stream = GetReadStream();
            foreach (var alignment in DarcFileReader.CheckAlignmentStatic(stream, config.Alignment))
            {
                if (!alignment.IsValid)
                {
                    throw new InvalidDataException("One or more file alignments don't match with the provided alignment table.");
                }
            }
        }
        
        try
        {
            model.Content = await BuildNodes(Children);
        
            var writer = new DarcFileWriter
            {
                Alignment = config.Alignment
            };
        
            await using var writeStream = GetWriteStream();
            writer.Write(model, writeStream);
        }
        finally
        {
            // Clears the rebuilt content even if building or writing throws, restoring the empty
            // state LoadChildren left.
            model.Content = [];
        }
    }
    
    private async Task<List<FileData>> BuildFiles(List<IDarcNode> nodes, string path)
    {
        var files = new FileData[nodes.Count];
        // Each iteration writes only its own slot, so children keep the archive's order whatever
        // order the tasks finish in.
        await Parallel.ForAsync(0, files.Length, async (i, _) =>
        {
            var node = nodes[i];
            var filePath = GetChildPath(path, node.Name);
            if (node is DarcFileNode fileNode)
            {
                var provider = new FileStorageProvider(filePath, true);
                await using var writeStream = provider.GetWriteStream();
                writeStream.Write(fileNode.Data);
                // Closed explicitly so the data is complete before the factory gets the provider;
                // the await using disposal would only run at the end of the lambda.
                writeStream.Close();
                files[i] = fileFactory.Create(provider, null);
            }
            else if (node is DarcDirectoryNode directoryNode)
            {
                Directory.CreateDirectory(filePath);
                var children = await BuildFiles(directoryNode.Children, filePath);
                files[i] = new FolderFileData(children, _filePathProvider, filePath, true, null);
            }
        });
        
        return files.ToList();
    }
    
    private static string GetChildPath(string basePath, string name)
    {
        var fullBase = Path.GetFullPath(basePath);
        var fullPath = Path.GetFullPath(Path.Combine(fullBase, name));
        var relative = Path.GetRelativePath(fullBase, fullPath);
        // Rejects names that resolve to the base itself or outside it. With base /tmp/a, the name
        // ../x resolves to /tmp/x, which gives the relative path ../x and throws; an empty name
        // gives . and throws too.
        if (relative == "." || relative == ".." || Path.IsPathRooted(relative) ||
            relative.StartsWith(".." + Path.DirectorySeparatorChar) ||
            relative.StartsWith(".." + Path.AltDirectorySeparatorChar))
        {
            throw new InvalidDataException($"Invalid entry name \"{name}\" in container.");
        }
        
        return Path.Combine(basePath, name);
    }
    
    private static async Task<List<IDarcNode>> BuildNodes(IReadOnlyList<FileData> files)
    {
        var nodes = new IDarcNode[files.Count];
        await Parallel.ForAsync(0, files.Count, async (i, token) =>
        {
            var file = files[i];
            if (file is FolderFileData folder)
            {
                var directory = new DarcDirectoryNode
                {
                    Name = file.Name
                };
                directory.Children = await BuildNodes(folder.Children);
                nodes[i] = directory;
            }
            else
            {
                // Saves pending edits first so the bytes read from InternalFilePath are current.
                await file.Save();
                nodes[i] = new DarcFileNode
                {
                    Name = file.Name,
                    Data = await File.ReadAllBytesAsync(file.InternalFilePath, token)
                };
            }
        });
        
        return nodes.ToList();
    }
}
