/*
 * Exposes a SARC archive as editable files, with folders built from the directory parts of the
 * entry names. LoadChildren extracts each entry into a temp directory and keeps the parsed model
 * with its file list emptied. InternalSave gathers every file under the children, saves each one,
 * and writes the model with its entries rebuilt. The config matched to this file's path supplies
 * the alignment table used for writing. When its CheckAlignment flag is set, it also drives an
 * alignment check that can stop the save.
 */
using AeonSake.NintendoTools.FileFormats;
using AeonSake.NintendoTools.FileFormats.Sarc;
using MsbtEditor.Core;
using System.IO;

namespace MsbtEditor.Providers
{
    internal sealed class SarcFileData : ContainerFileData, IAlignedContainerFileData
    {
        private readonly IFileDataFactory fileFactory;
        private readonly IGameConfigProvider<SarcConfig> configProvider;
        private readonly IFilePathProvider _filePathProvider;

        private static readonly SarcFileReader Reader = new();

        private SarcFile? _fileData;

        public SarcFileData(IFileDataFactory fileFactory, IGameConfigProvider<SarcConfig> configProvider, IFilePathProvider filePathProvider, IStorageProvider storageProvider, ContainerFileData? parent) : base(filePathProvider, storageProvider, parent)
        {
            this.fileFactory = fileFactory;
            this.configProvider = configProvider;
            _filePathProvider = filePathProvider;
        }

        /// <summary>
        /// Checks the archive's currently stored bytes against the alignment table of the matched
        /// config.
        /// </summary>
        public async Task<List<AlignmentInfo>> CheckAlignment()
        {
            var config = configProvider.CurrentValue.FindMatch(GetFilePath());

            await using var readStream = GetReadStream();
            return SarcFileReader.CheckAlignmentStatic(readStream, config.Alignment);
        }

        protected override async Task<List<FileData>> LoadChildren()
        {
            await using var readStream = GetReadStream();
            var model = Reader.Read(readStream);

            var files = await BuildFiles(model.Files, GetTempDir());
            model.Files = [];

            _fileData = model;

            return files;
        }

        protected override async Task InternalSave()
        {
            if (_fileData is not {} model)
                return;

            var sarcConfig = configProvider.CurrentValue.FindMatch(GetFilePath());
            // The check reads the stored archive before anything is rewritten, and any invalid
            // entry aborts the save with nothing written.
            if (sarcConfig.CheckAlignment)
            {
                await using var readStream = GetReadStream();

                foreach (var alignment in SarcFileReader.CheckAlignmentStatic(readStream, sarcConfig.Alignment))
                {
                    if (!alignment.IsValid)
                        throw new InvalidDataException("One or more file alignments don't match with the provided alignment table.");
                }
            }

            try
            {
                // The entry list is set only for the write and is cleared in finally, so the model
                // does not keep file bytes between saves.
                model.Files = await BuildNodes(Children);

                var writer = new SarcFileWriter
                {
                    Alignment = sarcConfig.Alignment,
                };

                await using var writeStream = GetWriteStream();
                writer.Write(model, writeStream);
            }
            finally
            {
                model.Files = [];
            }
        }

        /// <summary>
        /// Validates every name and creates the parent directories first, so the parallel writes
        /// below only have to create files. FolderBuilder.Wrap then groups the flat file list into
        /// folders.
        /// </summary>
        private async Task<List<FileData>> BuildFiles(List<SarcContent> nodes, string path)
        {
            foreach (var node in nodes)
            {
                GetEntryPath(path, node.Name);
                var directory = Path.GetDirectoryName(node.Name);

                // For a top-level name the directory part is empty, and the combined path is the
                // temp directory itself.
                if (!node.Name.Equals(directory))
                    Directory.CreateDirectory(Path.Combine(path, directory!));
            }

            var files = new FileData[nodes.Count];

            await Parallel.ForAsync(0, files.Length, async (i, _) =>
            {
                var node = nodes[i];
                var provider = new FileStorageProvider(GetEntryPath(path, node.Name), true);

                await using var writeStream = provider.GetWriteStream();
                writeStream.Write(node.Data);
                writeStream.Close();

                files[i] = fileFactory.Create(provider);
            });

            return FolderBuilder.Wrap(files, path, _filePathProvider);
        }

        /// <summary>
        /// Applies the same containment check as RarcFileData: it throws unless the name resolves
        /// strictly inside basePath.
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

        private async Task<List<SarcContent>> BuildNodes(IReadOnlyList<FileData> files)
        {
            // The children are flattened to the files inside all folders, and each file is saved
            // before its bytes are read.
            var internalFiles = FolderBuilder.BuildMap(files, false).Values.ToArray();
            var nodes = new SarcContent[internalFiles.Length];

            await Parallel.ForAsync(0, nodes.Length, async (i, token) =>
            {
                var file = internalFiles[i];
                await file.Save();

                nodes[i] = new SarcContent
                {
                    Name = file.GetFilePath()[(GetFilePath().Length + 1)..],
                    Data = await File.ReadAllBytesAsync(file.InternalFilePath, token),
                };
            });

            return nodes.ToList();
        }
    }
}
