namespace MsbtEditor.Core;

/// <summary>
/// Backing storage of one file or folder: its name and path, its content streams and the file
/// operations on it.
/// </summary>
public interface IStorageProvider : IDisposable
{
    /// <summary>
    /// File name, with extension.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Full path of the backing file, with forward slashes.
    /// </summary>
    string FilePath { get; }

    /// <summary>
    /// Whether the file exists only inside the editor, such as an archive entry, and not as a file
    /// the user opened.
    /// </summary>
    bool IsVirtual { get; }

    /// <summary>
    /// Whether the streams give decompressed content of compressed stored bytes.
    /// </summary>
    bool IsCompressed { get; }

    /// <summary>
    /// Opens the content for reading; dispose the stream to release the file.
    /// </summary>
    Stream GetReadStream();

    /// <summary>
    /// Opens a stream whose content replaces the file's content when the stream is disposed.
    /// </summary>
    Stream GetWriteStream();

    /// <summary>
    /// Renames the file in its directory.
    /// </summary>
    void Rename(string fileName);

    /// <summary>
    /// Moves the file to a new path.
    /// </summary>
    void Move(string filePath);

    /// <summary>
    /// Points the provider at filePath, where its file already is because a folder above it was moved.
    /// </summary>
    void Relocate(string filePath);

    /// <summary>
    /// Deletes the file.
    /// </summary>
    void Delete();
}
