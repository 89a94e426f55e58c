using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// Offers the content to each registered file data provider in turn; a file none of them takes
/// becomes a plain system file.
/// </summary>
internal sealed class FileDataFactory : IFileDataFactory
{
    private readonly IFileDataProvider[] _providers;
    private readonly SystemFileDataProvider _systemFileDataProvider;

    public FileDataFactory(IEnumerable<IFileDataProvider> providers, SystemFileDataProvider systemFileDataProvider)
    {
        _providers = providers.ToArray();
        _systemFileDataProvider = systemFileDataProvider;
    }

    /// <inheritdoc />
    public FileData Create(IStorageProvider provider, ContainerFileData? parent = null)
    {
        // Compressed content is offered to the providers decompressed.
        if (ZstdCompressionWrapper.IsMatch(provider))
            provider = new ZstdCompressionWrapper(provider);

        using var stream = provider.GetReadStream();
        foreach (var fileDataProvider in _providers)
        {
            // Every provider reads from the start, wherever the previous one left the stream.
            stream.Position = 0;
            if (fileDataProvider.TryParse(stream, provider, this, parent, out var file))
                return file;
        }

        // A file no provider takes is kept as stored, so the wrapper is taken off again.
        return _systemFileDataProvider.Create(provider is CompressionWrapper wrapper ? wrapper.Unwrap() : provider, parent);
    }
}
