using System.Diagnostics.CodeAnalysis;

namespace MsbtEditor.Core;

/// <summary>
/// Recognises one file format and creates its file data.
/// </summary>
public interface IFileDataProvider
{
    /// <summary>
    /// Creates the file data if the content in stream is of this provider's format.
    /// </summary>
    bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file);
}
