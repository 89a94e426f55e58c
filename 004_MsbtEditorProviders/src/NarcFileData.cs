/*
 * Exposes a NARC archive as a container of editable files. LoadChildren parses the archive and
 * extracts every entry into a temp directory tree, creating files through the file factory and
 * directories as FolderFileData. The parsed NarcFile is kept in _fileData with its Content
 * emptied, so the children's files on disk hold the data. InternalSave rebuilds Content from the
 * current children, saving each child and reading its bytes back, then writes the archive. Entry
 * names are checked so extracted paths stay inside the temp directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AeonSake.NintendoTools.FileFormats.Narc;
using MsbtEditor.Core;

namespace MsbtEditor.Providers;

internal sealed class NarcFileData : ContainerFileData
{
    private readonly IFileDataFactory _fileFactory;
    private readonly IFilePathProvider _filePathProvider;
    
    /// <summary>
    /// Holds the last-loaded archive with its Content cleared. It is null until LoadChildren runs,
    /// and InternalSave treats null as nothing to save.
    /// </summary>
    private NarcFile? _fileData;
    
    public NarcFileData(IFileDataFactory fileFactory, IFilePathProvider filePathProvider, IStorageProvider storageProvider, ContainerFileData? parent) : base(filePathProvider, storageProvider, parent)
    {
        _fileFactory = fileFactory;
        _filePathProvider = filePathProvider;
    }

    private static readonly NarcFileReader Reader = new();
    private static readonly NarcFileWriter Writer = new();
    
    protected override async Task<List<FileData>> LoadChildren()
    {
        await using var readStream = GetReadStream();
        var model = Reader.Read(readStream);
        var files = await BuildFiles(model.Content, model.HasFileNames, GetTempDir());

        model.Content = new List<INarcNode>();
        _fileData = model;
        return files;
    }

    protected override async Task InternalSave()
    {
        if (_fileData == null)
            return;

        try
        {
            _fileData.Content = await BuildNodes(Children, _fileData.HasFileNames);
            await using var writeStream = GetWriteStream();
            Writer.Write(_fileData, writeStream);
        }
        finally
        {
            // Clearing in finally releases the rebuilt byte arrays even when writing throws.
            _fileData.Content = new List<INarcNode>();
        }
    }

    private async Task<List<FileData>> BuildFiles(List<INarcNode> nodes, bool hasFileNames, string path)
    {
        // Results go into fixed slots by index, so the parallel loop keeps archive order. A node
        // that is neither a file nor a directory leaves its slot null.
        var files = new FileData[nodes.Count];
        await Parallel.ForAsync(0, files.Length, async (i, token) =>
        {
            var node = nodes[i];
            // Without name tables, entries are named by zero-padded index; for example, the eighth
            // entry becomes "0007".
            var filePath = CombineEntryPath(path, hasFileNames ? node.Name : $"{i:D4}");

            if (node is NarcFileNode fileNode)
            {
                var storageProvider = new FileStorageProvider(filePath, true);
                
                await using var stream = storageProvider.GetWriteStream();
                
                stream.Write(fileNode.Data);
                // Closes the stream so the data is fully written before the factory receives the
                // storage provider.
                stream.Close();

                files[i] = _fileFactory.Create(storageProvider);
            }
            else if (node is NarcDirectoryNode directoryNode)
            {
                Directory.CreateDirectory(filePath);
                var folderFiles = await BuildFiles(directoryNode.Children, hasFileNames, filePath);

                files[i] = new FolderFileData(folderFiles, _filePathProvider, filePath);
            }
        });

        return files.ToList();
    }

    private static string CombineEntryPath(string basePath, string name)
    {
        // Both paths are made absolute, and the entry must stay under the base. For example, base
        // "/tmp/x" with name "../y" resolves to "/tmp/y", which lacks the "/tmp/x/" prefix and
        // throws. The appended separator stops "/tmp/xy" from passing as inside "/tmp/x".
        var fullBase = Path.GetFullPath(basePath);
        var fullPath = Path.GetFullPath(Path.Combine(fullBase, name));
        var basePrefix = Path.EndsInDirectorySeparator(fullBase) ? fullBase : fullBase + Path.DirectorySeparatorChar;
        if (!fullPath.StartsWith(basePrefix, StringComparison.Ordinal))
            throw new InvalidDataException($"Invalid NARC entry name: {name}");

        // Returns the plain combination rather than the absolute path, so results keep the form of
        // basePath.
        return Path.Combine(basePath, name);
    }

    private static async Task<List<INarcNode>> BuildNodes(IReadOnlyList<FileData> files, bool hasFileNames)
    {
        var nodes = new INarcNode[files.Count];
        await Parallel.ForAsync(0, files.Count, async (i, token) =>
        {
            var file = files[i];

            if (file is FolderFileData folderFile)
            {
                var directoryNode = new NarcDirectoryNode
                {
                    Name = hasFileNames ? file.Name : string.Empty,
                    Children = await BuildNodes(folderFile.Children, hasFileNames)
                };
                
                nodes[i] = directoryNode;
            }
            else
            {
                // Each child is saved first so its InternalFilePath holds the current content
                // before the bytes are read into the node.
                await file.Save();
                var fileNode = new NarcFileNode
                {
                    Name = hasFileNames ? file.Name : string.Empty,
                    Data = await File.ReadAllBytesAsync(file.InternalFilePath, token)
                };
                
                nodes[i] = fileNode;
            }
        });
        return nodes.ToList();
    }
}
