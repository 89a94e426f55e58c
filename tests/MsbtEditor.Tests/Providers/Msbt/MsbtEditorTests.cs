
/*
 * Checks the MSBT text editor end to end. Each test writes the sample file to a temporary file on
 * disk and loads it as text through the editor content. Tests that save edit the loaded text, save
 * it, and read the stored bytes back with the test config. The text shows a %%% header block, then
 * one --- block per message with its label and attributes, followed by the message text. A failed
 * save must leave the stored bytes unchanged.
 */
namespace MsbtEditor.Tests.Providers.Msbt;

public class MsbtEditorTests
{
    [Fact]
    public async Task Open_ShowsHeaderLabelsAttributesAndTags()
    {
        var text = await MsbtTestFiles.Content(MsbtTestFiles.Open(MsbtTestFiles.Sample())).Load();

        // The bool attribute byte 1 shows as true, and the enum and string attributes show by
        // value. The second message holds no text or attributes, so its block shows the defaults
        // and ends with an empty line.
        Assert.Equal("%%%\nVersion: 3\nEncodingType: Utf16\nBigEndian: false\nLabelGroups: 101\nHasAttributes: true\n" +
            "AttributeSize: 6\nHasStyles: false\n%%%\n" +
            "---\nlabel: Greeting\nattribute:\n  flag: true\n  kind: Shout\n  note: \"a note\"\n---\n" +
            "Hello {{color name=\"red\"}}world{{/color}}!\n{{size:big percent=\"150\"}}Big\n" +
            "---\nlabel: Empty\nattribute:\n  flag: false\n  kind: Normal\n  note: \"\"\n---\n\n", text);
    }

    [Fact]
    public async Task EditMessageArgumentAndAttribute_SaveAndReopen_ShowsEdits()
    {
        var file = MsbtTestFiles.Open(MsbtTestFiles.Sample());
        var text = (await MsbtTestFiles.Content(file).Load())
            .Replace("world", "there").Replace("\"150\"", "\"200\"").Replace("flag: true", "flag: false");

        await MsbtTestFiles.Content(file).Save(text);

        Assert.Equal(text, await MsbtTestFiles.Content(file).Load());
        // Reading the bytes with a separate reader shows that the edits reached the file, not only
        // the editor's text.
        var stored = MsbtTestFiles.Read(await FileBytes.Read(file, true)).Messages[0];
        Assert.Equal("Hello {{color name=\"red\"}}there{{/color}}!\n{{size:big percent=\"200\"}}Big", stored.Text);
        // A flag set to false is stored as byte 0.
        Assert.Equal((byte)0, stored.AttributeData["flag"]);
    }

    /// <summary>
    /// In the second case TRUE is a valid boolean, but Loud is not among the enum values Normal and
    /// Shout, so only the failure is checked and not its message.
    /// </summary>
    [Theory]
    [InlineData("maybe", "\"maybe\" is not a valid boolean attribute value for \"flag\".")]
    [InlineData("TRUE\n  kind: Loud", "")]
    public async Task SaveInvalidAttribute_ThrowsErrorAndKeepsFile(string flag, string message)
    {
        var file = MsbtTestFiles.Open(MsbtTestFiles.Sample());
        var before = await FileBytes.Read(file, true);
        var text = (await MsbtTestFiles.Content(file).Load()).Replace("flag: true\n  kind: Shout", "flag: " + flag);

        var error = await Assert.ThrowsAnyAsync<Exception>(() => MsbtTestFiles.Content(file).Save(text));

        if (message.Length > 0) Assert.Equal(message, error.Message);
        // A failed save must not have written anything to the file.
        Assert.Equal(before, await FileBytes.Read(file, true));
    }
}
