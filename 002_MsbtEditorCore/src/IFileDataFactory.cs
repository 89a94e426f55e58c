namespace MsbtEditor.Core;

/// <summary>
/// Creates the file data matching the content of a storage provider.
/// </summary>
public interface IFileDataFactory
{
    /// <summary>
    /// Creates the file data for the given storage, placed in the given container.
    /// </summary>
    FileData Create(IStorageProvider provider, ContainerFileData? parent = null);
}
