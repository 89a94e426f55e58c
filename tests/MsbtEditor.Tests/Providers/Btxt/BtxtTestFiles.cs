using System.Text;
using MsbtEditor.Editors;
using MsbtEditor.Providers;
using MsbtEditor.Tests.Providers.Tables;

namespace MsbtEditor.Tests.Providers.Btxt;

/// <summary>
/// BTXT files made in memory for the tests.
/// </summary>
internal static class BtxtTestFiles
{
    /// <summary>
    /// Opens BTXT bytes through the BTXT provider.
    /// </summary>
    public static (BtxtFileData File, ITextEditorContent Content) Open(byte[] bytes)
        => TestEditorProvider.Open<BtxtFileData>(editors => new BtxtFileDataProvider(editors, editors), "test.btxt", bytes);

    /// <summary>
    /// A BTXT file: "BTXT", major and minor u16, then each label null-terminated in UTF-8 and its text in UTF-16LE.
    /// </summary>
    public static byte[] Btxt(ushort major, ushort minor, params (string Label, string Text)[] entries) => TablesTestFiles.Data(writer =>
    {
        writer.Write("BTXT"u8);
        writer.Write(major);
        writer.Write(minor);
        foreach (var (label, text) in entries)
        {
            writer.Write(Encoding.UTF8.GetBytes(label + "\0"));
            writer.Write(Encoding.Unicode.GetBytes(text + "\0"));
        }
    });
}
