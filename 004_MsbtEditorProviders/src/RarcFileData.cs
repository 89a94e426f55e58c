/*
 * Exposes a RARC archive as a tree of editable files. LoadChildren parses the archive, extracts
 * every file node into a temp directory and wraps directories as FolderFileData, recording each
 * extracted file's preload type in a shared map. The parsed model is kept with its root emptied.
 * InternalSave turns the current children back into nodes, takes preload types from that map and
 * writes the model with the new root. Saving needs a prior load: without the kept model and map it
 * returns without writing.
 */
using AeonSake.NintendoTools.FileFormats.Rarc;
using MsbtEditor.Core;
using System.Buffers;
using System.Collections.Concurrent;
using System.IO;

namespace MsbtEditor.Providers
{
    internal sealed class RarcFileData : ContainerFileData
    {
        private readonly IFileDataFactory fileFactory;
        private readonly IFilePathProvider _filePathProvider;

        /// <summary>
        /// The reader and writer are shared by all instances.
        /// </summary>
        private static readonly RarcFileReader Reader = new();
        private static readonly RarcFileWriter Writer = new();

        private RarcFile? _fileData;
        /// <summary>
        /// Filled by BuildFiles from parallel tasks, which is why a concurrent map is used. It is
        /// keyed by the FileData instances handed out as children.
        /// </summary>
        private ConcurrentDictionary<FileData, PreloadType>? _metadata;

        public RarcFileData(IFileDataFactory fileFactory, IFilePathProvider filePathProvider, IStorageProvider storageProvider, ContainerFileData? parent) : base(filePathProvider, storageProvider, parent)
        {
            this.fileFactory = fileFactory;
            _filePathProvider = filePathProvider;
        }

        protected override async Task<List<FileData>> LoadChildren()
        {
            await using var readStream = GetReadStream();
            var model = Reader.Read(readStream);
            var metadata = new ConcurrentDictionary<FileData, PreloadType>();

            var files = await BuildFiles([model.RootNode], metadata, GetTempDir());
            // Emptying the root drops the node tree and its byte arrays once the files are on
            // disk. The model itself is kept and written again on save.
            model.RootNode.Children = [];

            _fileData = model;
            _metadata = metadata;

            return files;
        }

        protected override async Task InternalSave()
        {
            // Nothing was loaded, so there is nothing to save.
            if (_fileData is not {} model || _metadata is not {} metadata)
                return;

            // The children must resolve to exactly one directory node, which becomes the archive
            // root.
            var nodes = await BuildNodes(Children, metadata);
            if (nodes.Count == 0)
                throw new InvalidDataException("Missing root node.");
            if (nodes.Count > 1)
                throw new InvalidDataException("RARC archive may contain only one root node.");
            if (nodes[0] is not RarcDirectoryNode rootNode)
                throw new InvalidDataException("RARC root node must be a directory.");

            try
            {
                model.RootNode = rootNode;
                await using var writeStream = GetWriteStream();
                Writer.Write(model, writeStream);
            }
            finally
            {
                // Clearing again after writing, even when writing throws, keeps the rebuilt nodes
                // and their file bytes from being held by the model.
                model.RootNode.Children = [];
            }
        }

        /// <summary>
        /// Each result goes to the slot at its node's index, so the returned list keeps node order
        /// even though nodes are handled in parallel. Directories recurse with their own path under
        /// the temp directory.
        /// </summary>
        private async Task<List<FileData>> BuildFiles(List<IRarcNode> nodes, ConcurrentDictionary<FileData, PreloadType> metadata, string path)
        {
            var files = new FileData[nodes.Count];

            await Parallel.ForAsync(0, files.Length, async (i, _) =>
            {
                var node = nodes[i];
                var filePath = GetEntryPath(path, node.Name);

                switch (node)
                {
                    case RarcFileNode fileNode:
                    {
                        var provider = new FileStorageProvider(filePath, true);
                        await using var writeStream = provider.GetWriteStream();
                        writeStream.Write(fileNode.Data);
                        // The stream is closed so the data is flushed before the factory is given
                        // the provider.
                        writeStream.Close();

                        var file = fileFactory.Create(provider);
                        files[i] = file;
                        metadata.TryAdd(file, fileNode.Preload);
                        break;
                    }

                    case RarcDirectoryNode dirNode:
                    {
                        Directory.CreateDirectory(filePath);
                        var children = await BuildFiles(dirNode.Children, metadata, filePath);
                        files[i] = new FolderFileData(children, _filePathProvider, filePath, true, null);
                        break;
                    }
                }
            });

            return files.ToList();
        }

        /// <summary>
        /// Resolves name under basePath and throws unless the full result lies strictly inside the
        /// base directory. With base "tmp", "msg/a.bin" passes, while "../a.bin" throws, and so
        /// does an empty name, which resolves to the base itself. An empty base counts as the
        /// current directory.
        /// </summary>
        private static string GetEntryPath(string basePath, string name)
        {
            var filePath = Path.Combine(basePath, name);
            var fullBase = Path.TrimEndingDirectorySeparator(Path.GetFullPath(basePath.Length == 0 ? "." : basePath));
            var fullPath = Path.GetFullPath(filePath.Length == 0 ? "." : filePath);
            if (!fullPath.StartsWith(fullBase + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                throw new InvalidDataException($"Invalid entry name {name}.");
            return filePath;
        }

        /// <summary>
        /// Turns the file list back into nodes in the same order, working in parallel. Folders
        /// recurse, and every other file is saved first so that its temp file holds the current
        /// content before its bytes are read.
        /// </summary>
        private static async Task<List<IRarcNode>> BuildNodes(IReadOnlyList<FileData> files, ConcurrentDictionary<FileData, PreloadType> metadata)
        {
            var nodes = new IRarcNode[files.Count];

            await Parallel.ForAsync(0, files.Count, async (i, token) =>
            {
                var file = files[i];

                switch (file)
                {
                    case FolderFileData folderFile:
                    {
                        nodes[i] = new RarcDirectoryNode
                        {
                            Name = file.Name,
                            Children = await BuildNodes(folderFile.Children, metadata),
                        };
                        break;
                    }

                    default:
                    {
                        await file.Save();

                        nodes[i] = new RarcFileNode
                        {
                            Name = file.Name,
                            Preload = metadata.TryGetValue(file, out var preload) ? preload : throw new InvalidDataException($"Missing meta data for {file.Name}."),
                            Data = await File.ReadAllBytesAsync(file.InternalFilePath, token),
                        };
                        break;
                    }
                }
            });

            return nodes.ToList();
        }
    }
}
