using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Providers;

/// <summary>
/// Implementation of a media file.
/// </summary>
/// <param name="filePathProvider">Provides access to local container file paths.</param>
/// <param name="fileMagic">File magic to check file data against.</param>
/// <param name="storageProvider">Provides access to a readable and optionally writable file.</param>
/// <param name="parent">Optional container for this file.</param>
internal abstract class MediaFileData(IFilePathProvider filePathProvider, IFileMagic fileMagic, IStorageProvider storageProvider, ContainerFileData? parent) : FileData(storageProvider, parent)
{
    private readonly IFilePathProvider _filePathProvider = filePathProvider;
    private readonly IFileMagic _fileMagic = fileMagic;
    private DirectoryInfo? _tempDir;
    
    /// <summary>
    /// Gets the display path of this file.
    /// </summary>
    /// <returns>File path.</returns>
    public Task<string> GetContentPath()
    {
        // The magic is checked again on every call, so content that no longer matches the format
        // it was detected as is rejected before a path is returned.
        return Read(async stream =>
        {
            if (!_fileMagic.IsMatch(stream))
            {
                throw new InvalidDataException("File does not match expected file magic.");
            }

            var filePath = InternalFilePath;
            // Compressed content cannot be opened at the stored path, so the decompressed stream
            // is copied to a temp file for the viewer.
            if (IsCompressed)
            {
                _tempDir ??= _filePathProvider.CreateTempDir();
                filePath = Path.Combine(_tempDir.FullName, Name);
                // The copy is made once per temp folder and reused later; a later change to the
                // data is not written to it again.
                if (!File.Exists(filePath))
                {
                    await using var writeStream = File.Create(filePath);
                    await stream.CopyToAsync(writeStream);
                }
            }

            return filePath;
        }, false);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            var tempDir = _tempDir;
            if (tempDir is not null)
            {
                // The field is cleared before deleting so a repeated Dispose does not try again;
                // deletion errors are ignored so disposing never throws.
                _tempDir = null;
                try
                {
                    tempDir.Delete(true);
                }
                catch
                {
                    // ignore
                }
            }
        }

        base.Dispose(disposing);
    }
}
