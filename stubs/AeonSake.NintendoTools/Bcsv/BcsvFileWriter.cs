// Stand-in for AeonSake.NintendoTools.FileFormats.Bcsv (no registry serves it): writes the little-endian BCSV
// layout publicly described for Switch titles.
using System.Text;
using BinaryWriter = AeonSake.BinaryTools.BinaryWriter;

namespace AeonSake.NintendoTools.FileFormats.Bcsv;

/// <summary>Writes BCSV files in the layout <see cref="BcsvFileReader"/> reads. Keeps no state between calls.</summary>
public sealed class BcsvFileWriter
{
    /// <summary>
    /// Writes the file. Cells follow one another in column order after each row's 4-byte offset from the file
    /// start; the extended "VSCB" header is written when <see cref="BcsvFile.Version"/> is not 0. Crc32 and Mmh3
    /// cells take "0x" hex text as the hash itself and hash any other text.
    /// </summary>
    public void Write(BcsvFile file, Stream stream)
    {
        var columns = file.Columns;
        var cells = file.Rows.Select(row => columns.Select((column, i) => GetBytes(column, row[i])).ToArray()).ToList();

        // String and Raw columns without a length take the longest value (strings with a terminator).
        var lengths = columns.Select((column, i) => column.Length > 0
            ? column.Length
            : cells.Select(row => row[i].Length + (column.DataType == BcsvDataType.String ? 1 : 0)).DefaultIfEmpty(1).Max()).ToArray();
        var offsets = new int[columns.Count];
        var rowSize = 4;
        for (var i = 0; i < columns.Count; i++)
        {
            var longest = cells.Select(row => row[i].Length).DefaultIfEmpty(0).Max();
            if (longest > lengths[i])
            {
                throw new InvalidDataException($"A value of {longest} bytes does not fit column \"{columns[i].Name}\" of {lengths[i]} bytes.");
            }
            offsets[i] = rowSize;
            rowSize += lengths[i];
        }

        using var writer = new BinaryWriter(stream);
        var start = writer.Position;
        writer.Write(file.Rows.Count);
        writer.Write(rowSize);
        writer.Write((ushort)columns.Count);
        writer.Write((byte)(file.Version != 0 ? 1 : 0));
        writer.Write((byte)(file.UsesEnglishEnumLabels ? 1 : 0));
        if (file.Version != 0)
        {
            writer.Write("VSCB"u8);
            writer.Write((ushort)file.Version);
            writer.Pad(10);
        }
        for (var i = 0; i < columns.Count; i++)
        {
            writer.Write(columns[i].Hash);
            writer.Write(offsets[i]);
        }

        foreach (var row in cells)
        {
            writer.Write((uint)(writer.Position - start));
            for (var i = 0; i < row.Length; i++)
            {
                writer.Write(row[i]);
                writer.Pad(lengths[i] - row[i].Length);
            }
        }
    }

    private static byte[] GetBytes(BcsvColumnInfo column, object? value) => column.DataType switch
    {
        BcsvDataType.S8 => [(byte)(sbyte)value!],
        BcsvDataType.U8 => [(byte)value!],
        BcsvDataType.S16 => BitConverter.GetBytes((short)value!),
        BcsvDataType.U16 => BitConverter.GetBytes((ushort)value!),
        BcsvDataType.S32 => BitConverter.GetBytes((int)value!),
        BcsvDataType.U32 => BitConverter.GetBytes((uint)value!),
        BcsvDataType.S64 => BitConverter.GetBytes((long)value!),
        BcsvDataType.U64 => BitConverter.GetBytes((ulong)value!),
        BcsvDataType.F32 => BitConverter.GetBytes((float)value!),
        BcsvDataType.F64 => BitConverter.GetBytes((double)value!),
        BcsvDataType.Crc32 or BcsvDataType.Mmh3 => BitConverter.GetBytes(BcsvHashMap.ParseHash(column.DataType, (string)value!)),
        BcsvDataType.String => Encoding.UTF8.GetBytes((string)value!),
        _ => (byte[])value!,
    };
}
