/*
 * Recognises image files by their leading bytes and wraps them in a media file type shown with an
 * image icon and opened in the image viewer. TryParse tries each signature in list order and keeps
 * the first that matches. The file object stores that signature and checks it again before
 * returning a viewable path, throwing if the content no longer matches.
 */
using System.Diagnostics.CodeAnalysis;
using AeonSake.Blazor.Icons.Lucide;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Providers;

/// <summary>
/// Provides <see cref="ImageFileData"/> instances.
/// </summary>
internal sealed class ImageFileDataProvider : IFileDataProvider
{
    /// <summary>
    /// Checked top to bottom, and the first match wins. Two-part entries need the second magic
    /// after skipping the given byte count past the first. The last entry is matched 4 bytes after
    /// the stream's current position rather than at it.
    /// </summary>
    private static readonly List<IFileMagic> ImageFormats =
    [
        new FileMagic([0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]),       // PNG_FORMAT
        new FileMagic([0xFF, 0xD8, 0xFF, 0xE0]),                               // JPG_FORMAT
        new MultiPartFileMagic([0xFF, 0xD8, 0xFF, 0xE1], [0x45, 0x78, 0x69, 0x66, 0x00, 0x00], 2),      // EXIF_FORMAT
        new FileMagic([0xFF, 0xD8, 0xFF, 0xEE]),    // Adobe JPEG (JPEG_FORMAT)
        new FileMagic([0xFF, 0xD8, 0xFF, 0xDB]),    // Unusual JPEG (JPEG_FORMAT)
        new FileMagic("BM"u8),                      // BMP_FORMAT
        new FileMagic("GIF87a"u8),                  // GIF87_FORMAT
        new FileMagic("GIF89a"u8),                  // GIF89_FORMAT
        new MultiPartFileMagic("RIFF"u8, "WEBPVP8"u8, 4),       // WEBP_FORMAT
        new FileMagic("ftypavif"u8, 4),                         // AVIF_FORMAT
    ];
    
    private readonly IFilePathProvider _filePathProvider;
    
    public ImageFileDataProvider(IFilePathProvider filePathProvider, IFileIconProvider iconProvider, IMediaViewerProvider mediaViewerProvider)
    {
        _filePathProvider = filePathProvider;
        iconProvider.Register<ImageFileData, FileImage>("#5c72fe");
        mediaViewerProvider.Register<ImageFileData>(new MediaViewerOptions<ImageFileData>
        {
            Type = MediaType.Image,
            Factory = async file =>
            {
                return await file.GetContentPath();
            }
        });
    }

    public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
    {
        foreach (var format in ImageFormats)
        {
            // Every IsMatch seeks back to where it started, so each signature is tested from the
            // same position.
            if (format.IsMatch(stream))
            {
                file = new ImageFileData(_filePathProvider, format, provider, parent);
                return true;
            }
        }
        
        file = null;
        return false;
    }

    private class ImageFileData : MediaFileData
    {
        public ImageFileData(IFilePathProvider filePathProvider, IFileMagic fileMagic, IStorageProvider storageProvider, ContainerFileData? parent) :
            base(filePathProvider, fileMagic, storageProvider, parent)
        { }
    }
}
