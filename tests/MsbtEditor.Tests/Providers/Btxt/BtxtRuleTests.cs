/*
 * These tests pin down the BTXT byte layout written on save, check that text with trailing
 * newlines round-trips unchanged, and check that a different magic is not detected. Expected bytes
 * are compared whole against the stored file.
 */
using MsbtEditor.Core;
using MsbtEditor.Providers;

namespace MsbtEditor.Tests.Providers.Btxt;

public sealed class BtxtRuleTests
{
    [Theory]
    [InlineData("version: 2.3\n", new byte[] { 0x42, 0x54, 0x58, 0x54, 2, 0, 3, 0 })]
    [InlineData("version: 258.1\n\n--- A ---\né\n", new byte[] { 0x42, 0x54, 0x58, 0x54, 2, 1, 1, 0, 0x41, 0, 0xE9, 0, 0, 0 })]
    [InlineData("version: 1.10\n\n--- A ---\n\n--- B ---\nx\ny", new byte[] { 0x42, 0x54, 0x58, 0x54, 1, 0, 10, 0, 0x41, 0, 0, 0, 0x42, 0, 0x78, 0, 0x0A, 0, 0x79, 0, 0, 0 })]
    public async Task Save_WritesMagicVersionThenUtf8LabelAndUtf16TextEachNullTerminated(string text, byte[] expected)
    {
        // The starting content differs from each case, so the assertion shows that Save rewrites
        // the whole file from the text.
        var (file, content) = BtxtTestFiles.Open(BtxtTestFiles.Btxt(1, 10, ("GUI_A", "Hello")));

        await content.Save(text);

        // Version numbers are stored as little-endian u16, so 258.1 becomes 2, 1, 1, 0; "é"
        // becomes E9 00 in UTF-16LE, and every label and text ends with its own terminator.
        Assert.Equal(expected, await FileBytes.Read(file, true));
    }

    [Fact]
    public async Task EntriesEndingInANewline_LastOneIncluded_SaveUnchanged()
    {
        var bytes = BtxtTestFiles.Btxt(1, 10, ("GUI_A", "Hi\n"), ("GUI_B", "Yo\n"));
        var (file, content) = BtxtTestFiles.Open(bytes);

        // Loading and saving without edits must give the same bytes, including the final newline
        // of the last entry.
        await content.Save(await content.Load());

        Assert.Equal(bytes, await FileBytes.Read(file, true));
    }

    [Fact]
    public void OtherMagic_IsNotDetectedAsBtxt()
    {
        var bytes = "TEXT\0\0\0\0"u8.ToArray();

        // TryParse must return false when only the magic differs; the null arguments are not used
        // when the magic check fails.
        Assert.False(new BtxtFileDataProvider(new TestEditorProvider(), new TestEditorProvider()).TryParse(new MemoryStream(bytes), new VirtualFileStorageProvider("test.btxt", bytes), null!, null, out _));
    }
}
