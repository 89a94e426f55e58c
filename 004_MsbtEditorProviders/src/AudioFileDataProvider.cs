/*
 * Recognises audio files by their leading bytes and wraps them in a media file type that the
 * browser shows with a music icon and opens in the audio viewer. TryParse tests the stream against
 * each signature in list order and keeps the first one that matches. That signature is stored in
 * the file object, which checks it again before handing out a playable path.
 */
using System.Diagnostics.CodeAnalysis;
using AeonSake.Blazor.Icons.Lucide;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Providers;

/// <summary>
/// Provides <see cref="AudioFileData"/> instances.
/// </summary>
internal sealed class AudioFileDataProvider : IFileDataProvider
{
    /// <summary>
    /// Order matters because the first matching entry wins. The two Ogg entries share their first
    /// magic and are told apart only by the second magic, read after skipping 24 bytes past the
    /// first.
    /// </summary>
    private static readonly List<IFileMagic> AudioFormats =
    [
        new FileMagic("fLaC"u8),                                            // FLAC_FORMAT
        new FileMagic("ID3"u8),                                             // MP3_FORMAT
        new MultiPartFileMagic("OggS"u8, "OpusHead"u8, 24),                 // OPUS_FORMAT
        new MultiPartFileMagic("OggS"u8, "\x01vorbis"u8, 24),               // OGG_FORMAT
        new MultiPartFileMagic("RIFF"u8, "WAVEfmt "u8, 4),                  // WAV_FORMAT
    ];
    
    private readonly IFilePathProvider _filePathProvider;
    
    public AudioFileDataProvider(IFilePathProvider filePathProvider, IFileIconProvider iconProvider, IMediaViewerProvider mediaViewerProvider)
    {
        _filePathProvider = filePathProvider;
        iconProvider.Register<AudioFileData, FileMusic>("#068c27");
        mediaViewerProvider.Register<AudioFileData>(new MediaViewerOptions<AudioFileData>
        {
            Type = MediaType.Audio,
            Factory = async file =>
            {
                // GetContentPath re-checks the stored signature and throws InvalidDataException on
                // a mismatch; a compressed file is first copied into a temp directory.
                return await file.GetContentPath();
            }
        });
    }

    public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
    {
        foreach (var format in AudioFormats)
        {
            if (format.IsMatch(stream))
            {
                file = new AudioFileData(_filePathProvider, format, provider, parent);
                return true;
            }
        }
        
        file = null;
        return false;
    }

    private class AudioFileData : MediaFileData
    {
        public AudioFileData(IFilePathProvider filePathProvider, IFileMagic fileMagic, IStorageProvider storageProvider, ContainerFileData? parent) :
             base(filePathProvider, fileMagic, storageProvider, parent)
        { }
    }
}
