/*
 * Recognizes RARC archives for the editor. TryParse checks the stream with the RARC reader's
 * static check and, on a match, creates a RarcFileData without reading the archive any further.
 * The constructor registers the icon markup and color for that type.
 */
using AeonSake.NintendoTools.FileFormats.Rarc;
using MsbtEditor.Core;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MsbtEditor.Providers
{
    internal sealed class RarcFileDataProvider : IFileDataProvider
    {
        /// <summary>
        /// Icon markup registered for RarcFileData in the constructor.
        /// </summary>
        private const string Icon = $"<path d=\"M19.5 21.464c-0.588 0.341 -1.272 0.536 -2 0.536c-2.208 -0 -4 -1.792 -4 -4c-0 -2.208 1.792 -4 4 -4c0.728 -0 1.412 0.195 2 0.536\"/><path d=\"M4.5 14l0 8\"/><path d=\"M4.5 14l3 0c1.104 0 2 0.896 2 2c0 1.104 -0.896 2 -2 2c0 -0 2 4 2 4\"/><path d=\"M7.5 18l-3 -0\"/><path d=\"M13 10l3.5 -8l3.5 8\"/><path d=\"M19 8l-5 0\"/><path d=\"M4.5 2l0 8\"/><path d=\"M4.5 2l3 0c1.104 0 2 0.896 2 2c0 1.104 -0.896 2 -2 2c0 -0 2 4 2 4\"/><path d=\"M7.5 6l-3 -0\"/>";

        private readonly IFilePathProvider _filePathProvider;

        public RarcFileDataProvider(IFileIconProvider iconProvider, IFilePathProvider filePathProvider)
        {
            _filePathProvider = filePathProvider;

            iconProvider.Register<RarcFileData>(Icon, "#4fe8ad");
        }

        public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
        {
            if (RarcFileReader.CanReadStatic(stream))
            {
                file = new RarcFileData(fileFactory, _filePathProvider, provider, parent);
                return true;
            }

            file = null;
            return false;
        }
    }
}
