using System.Text;
using MsbtEditor.Core;
using BinaryReader = AeonSake.BinaryTools.BinaryReader;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;

namespace MsbtEditor.Providers;

/// <summary>
/// BTXT text file: the magic "BTXT", the major and minor version as little-endian u16, then up to the
/// end of the file each entry as a null-terminated UTF-8 label followed by a null-terminated UTF-16LE text.
/// </summary>
internal sealed class BtxtFileData(IStorageProvider storageProvider, ContainerFileData? parent) : FileData(storageProvider, parent)
{
    /// <summary>
    /// Reads the version and the entries.
    /// </summary>
    public Task<BtxtFile> LoadModel()
    {
        return ReadAsync(stream =>
        {
            using var reader = new BinaryReader(stream);

            if (reader.ReadStringAt(0x00, 4) != "BTXT") throw new InvalidDataException("File is not a BTXT file.");

            var file = new BtxtFile { VersionMajor = reader.ReadUInt16(), VersionMinor = reader.ReadUInt16() };

            // There is no entry count: entries follow one another up to the end of the file.
            while (reader.Position < reader.Length)
            {
                file.Entries.Add(new TextEntry { Label = reader.ReadTerminatedString(), Content = reader.ReadTerminatedString(Encoding.Unicode) });
            }

            return file;
        });
    }

    /// <summary>
    /// Writes the version and the entries in their order.
    /// </summary>
    public Task SaveModel(BtxtFile file)
    {
        return Write(stream =>
        {
            using var writer = new BinaryWriter(stream, false);

            writer.Write("BTXT", Encoding.ASCII);
            writer.Write(file.VersionMajor);
            writer.Write(file.VersionMinor);

            foreach (var entry in file.Entries)
            {
                writer.WriteTerminated(entry.Label, Encoding.UTF8);
                writer.WriteTerminated(entry.Content, Encoding.Unicode);
            }
        }, false);
    }

    /// <summary>
    /// Content of a BTXT file.
    /// </summary>
    public sealed class BtxtFile
    {
        /// <summary>
        /// Major version.
        /// </summary>
        public ushort VersionMajor { get; set; }

        /// <summary>
        /// Minor version.
        /// </summary>
        public ushort VersionMinor { get; set; }

        /// <summary>
        /// Entries in file order.
        /// </summary>
        public List<TextEntry> Entries { get; } = [];
    }

    /// <summary>
    /// A labelled text.
    /// </summary>
    public sealed class TextEntry
    {
        /// <summary>
        /// Label of the text.
        /// </summary>
        public required string Label { get; init; }

        /// <summary>
        /// The text.
        /// </summary>
        public required string Content { get; init; }
    }
}
