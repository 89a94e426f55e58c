/*
 * Registers the NARC icon and recognizes NARC archives by calling NarcFileReader.CanReadStatic on
 * the stream. On a match it creates a NarcFileData that shares this provider's file path provider.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using AeonSake.NintendoTools.FileFormats.Narc;
using MsbtEditor.Core;

namespace MsbtEditor.Providers;

internal sealed class NarcFileDataProvider : IFileDataProvider
{
    /// <summary>
    /// SVG path markup registered as the icon for NarcFileData.
    /// </summary>
    private const string Icon = """<path d="M19.5 21.464c-0.588 0.341 -1.272 0.536 -2 0.536c-2.208 -0 -4 -1.792 -4 -4c-0 -2.208 1.792 -4 4 -4c0.728 -0 1.412 0.195 2 0.536"/><path d="M4.5 14l0 8"/><path d="M4.5 14l3 0c1.104 0 2 0.896 2 2c0 1.104 -0.896 2 -2 2c0 -0 2 4 2 4"/><path d="M7.5 18l-3 -0"/><path d="M13 10l3.5 -8l3.5 8"/><path d="M19 8l-5 0"/><path d="M4 10l0 -8l5 8l0 -8"/>""";
    
    private readonly IFilePathProvider _filePathProvider;
    
    public NarcFileDataProvider(IFileIconProvider iconProvider, IFilePathProvider filePathProvider)
    {
        _filePathProvider = filePathProvider;
        iconProvider.Register<NarcFileData>(Icon, "#36d1aa");
    }
    
    public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent,
        [MaybeNullWhen(false)] out FileData file)
    {
        if (NarcFileReader.CanReadStatic(stream))
        {
            // The archive body is not read here; its entries are extracted when LoadChildren runs.
            file = new NarcFileData(fileFactory, _filePathProvider, provider, parent);
            return true;
        }

        file = null;
        return false;
    }
}
