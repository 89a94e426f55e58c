/*
 * Reads and writes a string table: a 4-byte "TEXT" tag, an entry count, one 8-byte entry (byte
 * size, address) per string, then the UTF-8 string data. Saving rebuilds the table and packs the
 * strings in order after it.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using AeonSake.BinaryTools;
using MsbtEditor.Core;
using BinaryReader = AeonSake.BinaryTools.BinaryReader;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;

namespace MsbtEditor.Providers;

internal sealed class NLTextFileData(IStorageProvider storageProvider, ContainerFileData parent) : FileData(storageProvider, parent)
{
    public Task<string[]> LoadModel()
    {
        return ReadAsync(stream =>
        {
            using var reader = new BinaryReader(stream);

            if (reader.ReadStringAt(0x00, 4) != "TEXT") throw new InvalidDataException("File is not a Neverland Text file.");

            var count = reader.ReadUInt32();
            var content = new string[count];

            for (var i = 0; i < count; i++)
            {
                // Entry i sits at 0x08 + i * 8, so entry 2 is at 0x18.
                reader.JumpTo(0x08 + (i * 0x08));
                var size = reader.ReadInt32();
                var address = reader.ReadUInt32();
                content[i] = reader.ReadStringAt(address, size, Encoding.UTF8);
            }

            return content;
        });
    }

    public Task SaveModel(string[] content)
    {
        return Write(stream =>
        {
            using var writer = new BinaryWriter(stream, false);

            writer.Write("TEXT", Encoding.ASCII);
            writer.Write(content.Length);

            //Write header and calculate position of content
            var offset = 0x08 + content.Length * 0x08;
            // Each string is followed by zero bytes, two if the path ends in ".jpn", else one; the
            // stored size excludes them.
            var padding = new byte[InternalFilePath.EndsWith(".jpn") ? 2 : 1];

            foreach (var text in content)
            {
                var size = Encoding.UTF8.GetByteCount(text);
                writer.Write(size);
                writer.Write(offset);
                // With 3 strings, data starts at 0x20; a 5-byte first string plus 1 padding byte
                // puts the second at 0x26.
                offset += size + padding.Length;
            }

            //Write content
            foreach (var text in content)
            {
                writer.Write(text, Encoding.UTF8);
                writer.Write(padding);
            }
        }, false);
    }
}
