
/*
 * These tests open BTXT bytes, read the editor text, edit it and save it back, then check the
 * stored bytes and what a reopen shows. A failed save must leave the file unchanged.
 */
namespace MsbtEditor.Tests.Providers.Btxt;

public sealed class BtxtJobTests
{
    [Fact]
    public async Task OpenBtxt_ShowsVersionAndEntries()
    {
        var (_, content) = BtxtTestFiles.Open(BtxtTestFiles.Btxt(1, 10, ("GUI_A", "Hello"), ("GUI_B", "Two\nlines")));

        // Load writes a "version: major.minor" line and a blank line, then each entry as a "---
        // label ---" header followed by its text; line endings are normalized before comparing.
        Assert.Equal("version: 1.10\n\n--- GUI_A ---\nHello\n--- GUI_B ---\nTwo\nlines\n", (await content.Load()).ReplaceLineEndings("\n"));
    }

    [Fact]
    public async Task EditAndAddEntry_SaveAndReopen_ShowsThem()
    {
        var (file, content) = BtxtTestFiles.Open(BtxtTestFiles.Btxt(1, 10, ("GUI_A", "Hello"), ("GUI_B", "Bye")));
        // Appending a new header and text adds entry GUI_C after the existing two.
        var edited = (await content.Load()).ReplaceLineEndings("\n").Replace("Hello", "Hallo") + "--- GUI_C ---\nNeu\n";

        await content.Save(edited);

        var stored = await FileBytes.Read(file, true);
        Assert.Equal(BtxtTestFiles.Btxt(1, 10, ("GUI_A", "Hallo"), ("GUI_B", "Bye"), ("GUI_C", "Neu")), stored);
        Assert.Equal(edited, (await BtxtTestFiles.Open(stored).Content.Load()).ReplaceLineEndings("\n"));
    }

    [Fact]
    public async Task SaveWithoutVersionLine_ShowsErrorAndKeepsFile()
    {
        var (file, content) = BtxtTestFiles.Open(BtxtTestFiles.Btxt(1, 10, ("GUI_A", "Hello")));
        var before = await FileBytes.Read(file, true);

        // The version line is required, so a save of the entries alone throws before anything is
        // written, as the byte comparison below checks.
        var error = await Assert.ThrowsAsync<InvalidDataException>(() => content.Save("--- GUI_A ---\nHello\n"));

        Assert.Equal("Missing version field.", error.Message);
        Assert.Equal(before, await FileBytes.Read(file, true));
    }
}
