using System.Text;
using AeonSake.NintendoTools.FileFormats.Bcsv;
using MsbtEditor.Editors;
using MsbtEditor.Providers;

namespace MsbtEditor.Tests.Providers.Tables;

/// <summary>
/// Table files made in memory for the tests.
/// </summary>
internal static class TablesTestFiles
{
    /// <summary>
    /// One column of each type, named with a type suffix.
    /// </summary>
    private static readonly string[] TypedColumns = ["A.s8", "B.u8", "C.s16", "D.u16", "E.s32", "F.u32", "G.s64", "H.u64", "I.f32", "J.f64", "K.crc32", "L.mmh3", "M string8", "N.u8[]"];

    /// <summary>
    /// Game config with one BCSV section, as the BCSV provider reads it.
    /// </summary>
    private static BcsvConfig Config()
    {
        var config = new BcsvConfig
        {
            Headers =
            [
                new() { Name = "Label", DataType = "str" }, new() { Name = "Price", DataType = "u32" }, new() { Name = "Kind", DataType = "crc32" },
                // Typed by their name's suffix.
                .. TypedColumns.Select(name => new BcsvHeader { Name = name }),
            ],
            FieldHashes = new() { CrcHashes = ["Sword", "Shield"], Mmh3Hashes = ["Gold"] },
        };
        config.Validate(string.Empty);
        return config;
    }

    /// <summary>
    /// Opens BCSV bytes through the BCSV provider.
    /// </summary>
    public static (BcsvFileData File, ITextEditorContent Content) OpenBcsv(byte[] bytes)
        => TestEditorProvider.Open<BcsvFileData>(editors => new BcsvFileDataProvider(new FixedConfigProvider<BcsvConfig>(Config()), editors, editors), "test.bcsv", bytes);

    /// <summary>
    /// Opens NLText bytes through the NLText provider.
    /// </summary>
    public static (NLTextFileData File, ITextEditorContent Content) OpenNLText(string name, byte[] bytes)
        => TestEditorProvider.Open<NLTextFileData>(editors => new NLTextFileDataProvider(editors, editors), name, bytes);

    /// <summary>
    /// A BCSV table with columns parsed from the header lines.
    /// </summary>
    public static byte[] Bcsv(string[] columns, params object?[][] rows)
    {
        using var stream = new MemoryStream();
        new BcsvFileWriter().Write(new BcsvFile
        {
            Columns = [.. columns.Select(BcsvColumnInfo.Parse)],
            Rows = [.. rows.Select(row => (IList<object?>)row)],
        }, stream);
        return stream.ToArray();
    }

    /// <summary>
    /// An NLText file: "TEXT", count, size and offset per string, then the strings each followed by padding zeros.
    /// </summary>
    public static byte[] NLText(int padding, params string[] texts) => Data(writer =>
    {
        writer.Write("TEXT"u8);
        writer.Write(texts.Length);
        var offset = 8 + texts.Length * 8;
        foreach (var bytes in texts.Select(Encoding.UTF8.GetBytes))
        {
            writer.Write(bytes.Length);
            writer.Write(offset);
            offset += bytes.Length + padding;
        }
        foreach (var text in texts)
        {
            writer.Write(Encoding.UTF8.GetBytes(text));
            writer.Write(new byte[padding]);
        }
    });

    /// <summary>
    /// A little-endian UTF-8 MSBP (version 3) with one colour, an enum attribute, a tag group holding one tag with an
    /// enum parameter, one style and one source file; offsets in a block count from its data start.
    /// </summary>
    public static byte[] Msbp()
    {
        (string, byte[])[] blocks =
        [
            ("CLR1", Data(w => { w.Write(1); w.Write(new byte[] { 255, 128, 0, 255 }); })),
            ("CLB1", Labels("Orange")),
            ("ATI2", Data(w => { w.Write(1); w.Write((byte)9); w.Write((byte)0); w.Write((ushort)0); w.Write(4); })),
            ("ALB1", Labels("Kind")),
            ("ALI2", Data(w => { w.Write(1); w.Write(8); w.Write(1); w.Write(8); w.Write("Npc\0"u8); })),
            ("TGG2", Data(w => { w.Write((ushort)1); w.Write((ushort)0); w.Write(8); w.Write((ushort)1); w.Write((ushort)0); w.Write("System\0"u8); })),
            ("TAG2", Data(w => { w.Write((ushort)1); w.Write((ushort)0); w.Write(8); w.Write((ushort)1); w.Write((ushort)0); w.Write("Color\0"u8); })),
            ("TGP2", Data(w => { w.Write((ushort)1); w.Write((ushort)0); w.Write(8); w.Write((byte)9); w.Write((byte)0); w.Write((ushort)1); w.Write((ushort)0); w.Write("Name\0"u8); })),
            ("TGL2", Data(w => { w.Write((ushort)1); w.Write((ushort)0); w.Write(8); w.Write("Red\0"u8); })),
            ("SYL3", Data(w => { w.Write(1); w.Write(300); w.Write(2); w.Write(1); w.Write(0); })),
            ("SLB1", Labels("Normal")),
            ("CTI1", Data(w => { w.Write(1); w.Write(8); w.Write("Project.mstxt\0"u8); })),
        ];
        return Data(w =>
        {
            w.Write("MsgPrjBn"u8);
            w.Write((ushort)0xFEFF);
            w.Write((ushort)0);
            w.Write((byte)0);
            w.Write((byte)3);
            w.Write((ushort)blocks.Length);
            w.Write(new byte[16]);
            foreach (var (type, data) in blocks)
            {
                w.Write(Encoding.ASCII.GetBytes(type));
                w.Write(data.Length);
                w.Write(new byte[8]);
                w.Write(data);
                w.Write(new byte[(16 - data.Length % 16) % 16]);
            }
        });
    }

    /// <summary>
    /// A label table with one bucket, labelling items 0, 1, ... in order.
    /// </summary>
    private static byte[] Labels(params string[] labels) => Data(w =>
    {
        w.Write(1);
        w.Write(labels.Length);
        w.Write(12);
        for (var i = 0; i < labels.Length; i++)
        {
            w.Write((byte)labels[i].Length);
            w.Write(Encoding.ASCII.GetBytes(labels[i]));
            w.Write(i);
        }
    });

    /// <summary>
    /// The bytes written by the action.
    /// </summary>
    internal static byte[] Data(Action<BinaryWriter> write)
    {
        using var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream))
            write(writer);
        return stream.ToArray();
    }
}
