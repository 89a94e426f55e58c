using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// Creates the file data of files no other provider recognises.
/// </summary>
internal sealed class SystemFileDataProvider
{
    /// <summary>
    /// Creates a plain file for the storage.
    /// </summary>
    public FileData Create(IStorageProvider provider, ContainerFileData? parent) => new SystemFileData(provider, parent);

    /// <summary>
    /// A file of unknown format, kept as it is stored.
    /// </summary>
    internal sealed class SystemFileData(IStorageProvider storageProvider, ContainerFileData? parent) : FileData(storageProvider, parent);
}
