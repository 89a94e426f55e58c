/*
 * Checks the table providers through their text editors. BCSV tables show as a %%% header of
 * column name, type and size, followed by one -- block per row. NLText files show as numbered
 * sections, and MSBP projects show read-only with one heading per block group. A failed BCSV save
 * must keep the stored bytes unchanged.
 */
using MsbtEditor.Providers;

namespace MsbtEditor.Tests.Providers.Tables;

public sealed class TablesJobTests
{
    /// <summary>
    /// Rows are headed by their Label value. A crc32 value found among the config's hashes shows as
    /// its string, while another shows as hex; the column the config doesn't name keeps its hex
    /// name.
    /// </summary>
    private const string BcsvText = """
        %%%
        Label|str|16
        Price|u32
        Kind|crc32
        0xDEADBEEF|u16
        %%%

        -- Apple
        Label: "Apple"
        Price: 5
        Kind: "Sword"
        0xDEADBEEF: 7

        -- Pear
        Label: "Pear"
        Price: 8
        Kind: "0x0000BEEF"
        0xDEADBEEF: 9

        """;

    private static byte[] Bcsv() => TablesTestFiles.Bcsv(["Label|str|16", "Price|u32", "Kind|crc32", "0xDEADBEEF|u16"],
        ["Apple", 5u, "Sword", (ushort)7], ["Pear", 8u, "0x0000BEEF", (ushort)9]);

    [Fact]
    public async Task OpenBcsv_ShowsHeaderAndRows_WithConfigNamesAndUnknownHashesAsHex()
    {
        var (_, content) = TablesTestFiles.OpenBcsv(Bcsv());

        Assert.Equal(BcsvText, (await content.Load()).ReplaceLineEndings("\n"));
    }

    [Fact]
    public async Task EditBcsvValueAndHashedValue_SaveAndReopen_ShowsChanges()
    {
        var (file, content) = TablesTestFiles.OpenBcsv(Bcsv());
        var edited = (await content.Load()).Replace("Price: 5", "Price: 12").Replace("\"Sword\"", "\"Shield\"");

        await content.Save(edited);

        Assert.Equal(edited, await TablesTestFiles.OpenBcsv(await FileBytes.Read(file, true)).Content.Load());
    }

    [Theory]
    [InlineData("Price: 5", "Price: -1", "Failed to parse \"-1\" for \"Price\" as U32 (line 10).")]
    [InlineData("0xDEADBEEF: 7", "0xDEADBEEF: 70000", "Failed to parse \"70000\" for \"0xDEADBEEF\" as U16 (line 12).")]
    [InlineData("Price: 5", "Cost: 5", "Failed to find column with the name \"Cost\" (line 10).")]
    [InlineData("Price: 5\n", "", "Missing entry value for \"Price\" column (line 13).")]
    public async Task SaveBcsvWithBadValue_ShowsErrorAndKeepsFile(string line, string replacement, string message)
    {
        var (file, content) = TablesTestFiles.OpenBcsv(Bcsv());
        var before = await FileBytes.Read(file, true);

        var error = await Assert.ThrowsAsync<InvalidDataException>(() => content.Save(BcsvText.Replace(line, replacement)));

        Assert.Equal(message, error.Message);
        Assert.Equal(before, await FileBytes.Read(file, true));
    }

    [Fact]
    public async Task EditNLTextSection_SaveAndReopen_ShowsChanges()
    {
        // Text between two full-width at signs (U+FF20) shows as a {{...}} placeholder and is
        // written back with those signs.
        var (file, content) = TablesTestFiles.OpenNLText("test.txt", TablesTestFiles.NLText(1, "Hello", "Hi \uFF20name\uFF20"));
        var text = (await content.Load()).ReplaceLineEndings("\n");

        // The newline placed inside section 0 must be stored as part of that string.
        await content.Save(text.Replace("Hello", "Good\nbye").Replace("{{name}}", "{{player}}"));

        Assert.Equal("--- 0 ---\nHello\n--- 1 ---\nHi {{name}}\n", text);
        var stored = await FileBytes.Read(file, true);
        // A .txt name gets one padding zero after each string.
        Assert.Equal(TablesTestFiles.NLText(1, "Good\nbye", "Hi \uFF20player\uFF20"), stored);
        Assert.Equal("--- 0 ---\nGood\nbye\n--- 1 ---\nHi {{player}}\n",
            (await TablesTestFiles.OpenNLText("test.txt", stored).Content.Load()).ReplaceLineEndings("\n"));
    }

    [Fact]
    public async Task OpenMsbp_ShowsEverySectionReadOnly()
    {
        // The provider opens the MSBP file only read-only, and its content is read-only as well.
        var (file, content) = TestEditorProvider.Open<MsbpFileData>(editors => new MsbpFileDataProvider(editors), "test.msbp", TablesTestFiles.Msbp());

        Assert.True(file.IsReadOnly);
        Assert.True(content.IsReadOnly);
        Assert.Equal("""
            BigEndian: false
            Version: 3
            Encoding: Utf8

            Color Definitions (CLR1/CLB1)
            =============================
            Orange: #FF8000FF

            Attribute Definitions (ATI1/ALB1/ALI1)
            ======================================
            Kind [Enum][4] {Npc}

            Tag Definitions (TGG2/TAG2/TGP2/TGL2)
            =====================================
            [0] System
              [0:0] Color
                Name [Enum] {Red}

            Style Definitions (SYL3/SLB1)
            =============================
            Normal: RegionWidth=300, FontIndex=1, BaseColorIndex=0, LineNumber=2

            Source Files (CTI1)
            ===================
            Project.mstxt

            """, (await content.Load()).ReplaceLineEndings("\n"));
    }
}
