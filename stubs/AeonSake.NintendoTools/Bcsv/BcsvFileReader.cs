// Stand-in for AeonSake.NintendoTools.FileFormats.Bcsv (no registry serves it): reads the little-endian BCSV
// layout publicly described for Switch titles.
using System.Text;
using AeonSake.BinaryTools.Streams;
using BinaryReader = AeonSake.BinaryTools.BinaryReader;

namespace AeonSake.NintendoTools.FileFormats.Bcsv;

/// <summary>
/// Reads BCSV files: row count (u32), row size (u32), column count (u16), extended-header flag (u8), flag (u8),
/// optionally "VSCB", version (u16) and 10 bytes of padding, then a hash and row offset (u32 each) per column,
/// then the fixed-size rows.
/// </summary>
public sealed class BcsvFileReader
{
    private static readonly byte[] Magic = "VSCB"u8.ToArray();

    /// <summary>Names and types of known columns and strings of known hash values.</summary>
    public BcsvHashMap HashMap { get; set; } = new();

    /// <summary>Whether the stream looks like a BCSV file (there is no fixed magic); the position is restored.</summary>
    public static bool CanReadStatic(Stream stream)
    {
        var start = stream.Position;
        try
        {
            using var reader = new BinaryReader(stream);
            if (stream.Length - start < 0x0C)
            {
                return false;
            }
            var rowCount = reader.ReadUInt32();
            var rowSize = reader.ReadUInt32();
            var columnCount = reader.ReadUInt16();
            var extended = reader.ReadByte();
            if (columnCount == 0 || extended > 1 || reader.ReadByte() > 1 || extended == 1 && !stream.Match(Magic))
            {
                return false;
            }

            // The header, column table and rows must fill the stream, bar a little end padding.
            var columnStart = start + (extended == 1 ? 0x1C : 0x0C);
            var rest = stream.Length - (columnStart + columnCount * 8L + rowCount * (long)rowSize);
            if (rest is < 0 or >= 0x10)
            {
                return false;
            }
            reader.JumpTo(columnStart);
            for (var i = 0; i < columnCount; i++)
            {
                reader.Skip(4);
                if (reader.ReadUInt32() >= rowSize)
                {
                    return false;
                }
            }
            return true;
        }
        finally
        {
            stream.Position = start;
        }
    }

    /// <summary>
    /// Reads a BCSV file. A cell's length runs to the next cell of the row (or the row end). Columns missing from
    /// <see cref="HashMap"/> are named by their hex hash and typed by size.
    /// </summary>
    public BcsvFile Read(Stream stream)
    {
        using var reader = new BinaryReader(stream);
        var rowCount = reader.ReadUInt32();
        var rowSize = reader.ReadInt32();
        var columnCount = reader.ReadUInt16();
        var extended = reader.ReadByte() == 1;
        var file = new BcsvFile { UsesEnglishEnumLabels = reader.ReadByte() != 0 };
        if (extended)
        {
            reader.Skip(4);
            file.Version = reader.ReadUInt16();
            reader.Skip(10);
        }

        var hashes = new uint[columnCount];
        var offsets = new int[columnCount];
        for (var i = 0; i < columnCount; i++)
        {
            hashes[i] = reader.ReadUInt32();
            offsets[i] = reader.ReadInt32();
        }
        var dataStart = reader.Position;

        for (var i = 0; i < columnCount; i++)
        {
            var offset = offsets[i];
            var length = offsets.Where(o => o > offset).DefaultIfEmpty(rowSize).Min() - offset;
            file.Columns.Add(HashMap.TryGetColumn(hashes[i], out var known)
                ? BcsvColumnInfo.Create(known.Name, hashes[i], known.DataType, length)
                : BcsvColumnInfo.Create(hashes[i], length switch { 1 => BcsvDataType.U8, 2 => BcsvDataType.U16, 4 => BcsvDataType.U32, 8 => BcsvDataType.U64, _ => BcsvDataType.Raw }, length));
        }

        for (var row = 0; row < rowCount; row++)
        {
            var cells = new object?[columnCount];
            for (var i = 0; i < columnCount; i++)
            {
                reader.JumpTo(dataStart + row * (long)rowSize + offsets[i]);
                cells[i] = ReadCell(reader, file.Columns[i]);
            }
            file.Rows.Add(cells);
        }
        return file;
    }

    private object ReadCell(BinaryReader reader, BcsvColumnInfo column) => column.DataType switch
    {
        BcsvDataType.S8 => reader.ReadSByte(),
        BcsvDataType.U8 => reader.ReadByte(),
        BcsvDataType.S16 => reader.ReadInt16(),
        BcsvDataType.U16 => reader.ReadUInt16(),
        BcsvDataType.S32 => reader.ReadInt32(),
        BcsvDataType.U32 => reader.ReadUInt32(),
        BcsvDataType.S64 => reader.ReadInt64(),
        BcsvDataType.U64 => reader.ReadUInt64(),
        BcsvDataType.F32 => reader.ReadSingle(),
        BcsvDataType.F64 => reader.ReadDouble(),
        BcsvDataType.Crc32 or BcsvDataType.Mmh3 => HashMap.GetValue(column.DataType, reader.ReadUInt32()),
        // Strings end at the first zero byte or at the cell end.
        BcsvDataType.String => Encoding.UTF8.GetString(reader.ReadBytes(column.Length).TakeWhile(b => b != 0).ToArray()),
        _ => reader.ReadBytes(column.Length),
    };
}
