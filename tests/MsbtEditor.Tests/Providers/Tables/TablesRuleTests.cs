/*
 * Checks per-type rules of the table providers. Each BCSV column type round-trips through the
 * text, and a bare string suffix in a config column name sets the column type. NLText padding
 * depends on the file extension, trailing newlines survive a save, and a second NLText load must
 * not hang on a synchronization context that never runs posted work.
 */
using AeonSake.NintendoTools.FileFormats.Bcsv;
using MsbtEditor.Core;
using MsbtEditor.Providers;

namespace MsbtEditor.Tests.Providers.Tables;

public sealed class TablesRuleTests
{
    /// <summary>
    /// Each header is one of the config's typed columns, and the values sit at or near the limits
    /// of their type. Hashes are given both as known strings and as hex, one string holds a colon,
    /// and a u8 array of length 3 shows as hex bytes.
    /// </summary>
    [Theory]
    [InlineData("A.s8|s8", "A: -5")]
    [InlineData("B.u8|u8", "B: 200")]
    [InlineData("C.s16|s16", "C: -300")]
    [InlineData("D.u16|u16", "D: 60000")]
    [InlineData("E.s32|s32", "E: -70000")]
    [InlineData("F.u32|u32", "F: 4000000000")]
    [InlineData("G.s64|s64", "G: -9000000000")]
    [InlineData("H.u64|u64", "H: 18446744073709551615")]
    [InlineData("I.f32|f32", "I: 1.5")]
    [InlineData("J.f64|f64", "J: 2.25")]
    [InlineData("K.crc32|crc32", "K: \"Sword\"")]
    [InlineData("K.crc32|crc32", "K: \"0x0000BEEF\"")]
    [InlineData("L.mmh3|mmh3", "L: \"Gold\"")]
    [InlineData("L.mmh3|mmh3", "L: \"0x0000BEEF\"")]
    [InlineData("M string8|str|8", "M: \"Hi\"")]
    [InlineData("M string8|str|8", "M: \"a:b\"")]
    [InlineData("N.u8[]|u8[]|3", "N: 0x0102FF")]
    public async Task BcsvColumnOfEachType_SavesAndReopensUnchanged(string header, string value)
    {
        var (file, content) = TablesTestFiles.OpenBcsv(TablesTestFiles.Bcsv(["Price|u32"], [1u]));
        // The saved text replaces the one-column table opened first, so the columns and rows come
        // wholly from the text.
        var text = $"%%%\n{header}\n%%%\n\n-- Entry #0\n{value}\n";

        await content.Save(text);

        Assert.Equal(text, (await TablesTestFiles.OpenBcsv(await FileBytes.Read(file, true)).Content.Load()).ReplaceLineEndings("\n"));
    }

    [Fact]
    public void BcsvConfigColumnNamedWithABareStringSuffix_IsAStringColumn()
    {
        // The column name ends in a space and string, and no data type is given.
        var config = new BcsvConfig { Headers = [new() { Name = "Note string" }] };

        config.Validate(string.Empty);

        Assert.Equal(BcsvDataType.String, config.ColumnMap["Note string"].DataType);
    }

    [Theory]
    [InlineData("test.jpn", 2)]
    [InlineData("test.txt", 1)]
    public async Task NLTextSave_PadsStringsWithTwoZerosOnlyForJpn(string name, int padding)
    {
        var (file, content) = TablesTestFiles.OpenNLText(name, TablesTestFiles.NLText(1, "x"));

        await content.Save("--- 0 ---\nA\n--- 1 ---\nBC\n");

        Assert.Equal(TablesTestFiles.NLText(padding, "A", "BC"), await FileBytes.Read(file, true));
    }

    [Fact]
    public async Task NLTextStringsEndingInANewline_LastOneIncluded_SaveUnchanged()
    {
        // Both strings end in a newline, so the last section's own newline must not be lost to the
        // final line end.
        var bytes = TablesTestFiles.NLText(1, "A\n", "B\n");
        var (file, content) = TablesTestFiles.OpenNLText("test.txt", bytes);

        await content.Save(await content.Load());

        Assert.Equal(bytes, await FileBytes.Read(file, true));
    }

    [Fact]
    public void NLTextOpenedTwiceOnTheUiThread_SecondOpenIsNotBlockedForeverByTheFirst()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("tables").FullName, "test.nltxt");
        File.WriteAllBytes(path, TablesTestFiles.NLText(1, "Hello"));
        var file = new NLTextFileData(new FileStorageProvider(path), null!);
        var previous = SynchronizationContext.Current;
        // A UI context whose queue is not run while its thread is busy, as a click that opens the file again.
        SynchronizationContext.SetSynchronizationContext(new HeldContext());
        try
        {
            // The first load is started and not awaited. The second, on a pool thread, must finish
            // within five seconds even though the context never runs posted work.
            _ = file.LoadModel();
            Assert.True(Task.Run(file.LoadModel).Wait(TimeSpan.FromSeconds(5)));
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    /// <summary>
    /// Post drops every callback, so any continuation scheduled back to this context never runs.
    /// </summary>
    private sealed class HeldContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state)
        {
        }
    }
}
