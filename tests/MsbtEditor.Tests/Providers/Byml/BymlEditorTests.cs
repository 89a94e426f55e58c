/*
 * These tests cover BYML editing as YAML through BymlYamlTextEditorContent: the tagged YAML shown
 * on load, hashed keys shown by name and rehashed on save, hex keys for hash maps, anchors for
 * shared nodes, and a round trip for each value kind. Each test opens the sample through
 * BymlTestFiles.Open, saves edited text, and either reloads it or reads the stored bytes back with
 * the library reader. Invalid YAML must throw a YamlException and leave the file bytes untouched.
 */
using System.Globalization;
using AeonSake.NintendoTools.FileFormats.Byml;
using MsbtEditor.Providers;
using YamlDotNet.Core;

namespace MsbtEditor.Tests.Providers.Byml;

public class BymlEditorTests
{
    /// <summary>
    /// Every loaded YAML text starts with these three lines for the sample, which is written
    /// little-endian with version 7.
    /// </summary>
    private const string Header = "bigEndian: false\nversion: 7\nrootNode:\n";

    [Fact]
    public async Task OpenAsYaml_ShowsEveryNodeWithHashedKeyNamed()
    {
        var editors = new TestEditorProvider();
        // Content picks the editor registered under the name "YAML" for the opened file.
        var yaml = await editors.Content("YAML", BymlTestFiles.Open(BymlTestFiles.Sample(), editors)).Load();

        // The params key is stored as a CRC32 hash but shown as ActorName because the config lists
        // that name; a null node is written as the tag followed by a space.
        Assert.Equal(Header + "  count: !s32 3\n  list:\n    - !bool true\n    - !null \n  name: !str Mario\n" +
            "  params: !hdict\n    ActorName: !f32 1.5\n", yaml.ReplaceLineEndings("\n"));
    }

    [Fact]
    public async Task EditValueAndAddKey_SaveAndReopen_ShowsChangesAndRehashesKey()
    {
        var file = BymlTestFiles.Open(BymlTestFiles.Sample());
        var yaml = (await new BymlYamlTextEditorContent(file).Load())
            .Replace("Mario", "Luigi").Replace("1.5", "2.5").Replace("rootNode:", "rootNode:\n  added: !u32 7");

        await new BymlYamlTextEditorContent(file).Save(yaml);

        var reopened = await new BymlYamlTextEditorContent(file).Load();
        Assert.Contains("added: !u32 7", reopened);
        Assert.Contains("name: !str Luigi", reopened);
        Assert.Contains("ActorName: !f32 2.5", reopened);
        var stored = new BymlFileReader().Read(new MemoryStream(await FileBytes.Read(file, true)));
        // Reading the raw bytes back shows whether the name was turned into its hash again on
        // save, instead of being stored as the text "ActorName".
        var parameters = (BymlDictionary)((BymlDictionary)stored.RootNode)["params"];
        Assert.Equal(2.5f, ((BymlSingleValue)parameters[BymlTestFiles.Hash(BymlTestFiles.HashedName)]).Value);
    }

    [Fact]
    public async Task NegativeValue_ReopensWithAnAsciiMinus_WhereTheCultureWritesAnother()
    {
        // In sv-SE the culture's negative sign is not the ASCII "-"; the reload must still show
        // "-3".
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
        try
        {
            var file = BymlTestFiles.Open(BymlTestFiles.Sample());
            await new BymlYamlTextEditorContent(file).Save((await new BymlYamlTextEditorContent(file).Load()).Replace("!s32 3", "!s32 -3"));

            Assert.Contains("count: !s32 -3", await new BymlYamlTextEditorContent(file).Load());
        }
        finally
        {
            // The culture is restored in finally so other tests are not affected even if an
            // assertion fails.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public async Task ReopenWithJson_ShowsSameDataReadOnly()
    {
        var editors = new TestEditorProvider();
        var content = editors.Content("JSON", BymlTestFiles.Open(BymlTestFiles.Sample(), editors));

        var json = await content.Load();

        // The JSON view only shows the data; saving goes through YAML.
        Assert.True(content.IsReadOnly);
        Assert.Contains("\"name\": \"Mario\"", json);
        Assert.Contains("\"ActorName\": 1.5", json);
    }

    /// <summary>
    /// The empty expected message in the first case matches any message, so that case checks only
    /// the exception type and the unchanged file.
    /// </summary>
    [Theory]
    [InlineData("rootNode: [", "")]
    [InlineData("rootNode:\n  count: 3\n", "Missing type tag for value node: rootNode.count")]
    [InlineData("rootNode:\n  count: !s32 x\n", "rootNode.count")]
    [InlineData("rootNode: !map32\n  zz: !s32 1\n", "Failed to parse hash key \"zz\"")]
    [InlineData("rootNode:\n  - *ref1\n", "Failed to parse YAML anchor \"ref1\"")]
    public async Task SaveInvalidYaml_ThrowsErrorAndKeepsFile(string yaml, string message)
    {
        var file = BymlTestFiles.Open(BymlTestFiles.Sample());
        var before = await FileBytes.Read(file, true);

        // ThrowsAnyAsync also accepts subclasses of YamlException, such as the parser's syntax
        // errors.
        var error = await Assert.ThrowsAnyAsync<YamlException>(() => new BymlYamlTextEditorContent(file).Save(yaml));

        Assert.Contains(message, error.Message);
        Assert.Equal(before, await FileBytes.Read(file, true));
    }

    /// <summary>
    /// Keys are written back in lowercase hex, zero-padded to 8 digits for 32-bit maps and 16 for
    /// 64-bit maps, so "ff" under !map32 becomes "000000ff".
    /// </summary>
    [Theory]
    [InlineData("!map32", "ff", "000000ff")]
    [InlineData("!map32", "DEADBEEF", "deadbeef")]
    [InlineData("!rmap32", "000000ff", "000000ff")]
    [InlineData("!map64", "ff", "00000000000000ff")]
    [InlineData("!rmap64", "ffffffffffffffff", "ffffffffffffffff")]
    public async Task HashMapKeys_RoundTripAsHex(string tag, string key, string written)
    {
        var file = BymlTestFiles.Open(BymlTestFiles.Sample());

        await new BymlYamlTextEditorContent(file).Save($"rootNode: {tag}\n  {key}: !s32 1\n");

        // On reload the map tag follows "rootNode:", followed by the single padded key.
        Assert.Equal(Header.Replace("rootNode:", $"rootNode: {tag}") + $"  {written}: !s32 1\n",
            (await new BymlYamlTextEditorContent(file).Load()).ReplaceLineEndings("\n"));
    }

    [Fact]
    public async Task SharedNode_IsAnchoredAndStaysSharedAfterSave()
    {
        // The same dictionary instance is put into the array twice.
        var shared = new BymlDictionary { ["x"] = new BymlInt32Value { Value = 1 } };
        var file = BymlTestFiles.Open(new BymlFile { RootNode = new BymlArray { shared, shared } });
        var content = new BymlYamlTextEditorContent(file);

        var yaml = await content.Load();
        await content.Save(yaml);

        // The first occurrence gets the anchor &ref1 and the second refers back to it with *ref1.
        Assert.Contains("&ref1", yaml);
        Assert.Contains("*ref1", yaml);
        var root = (BymlArray)(await file.LoadModel()).RootNode;
        // After the save and a fresh LoadModel, both array slots are one and the same object, not
        // two equal copies.
        Assert.Same(root[0], root[1]);
    }

    [Theory]
    [InlineData(7, "  v: !str hello\n")]
    [InlineData(7, "  v: !bool true\n")]
    [InlineData(7, "  v: !s32 -5\n")]
    [InlineData(7, "  v: !f32 1.25\n")]
    [InlineData(7, "  v: !u32 4294967295\n")]
    [InlineData(7, "  v: !s64 -9000000000\n")]
    [InlineData(7, "  v: !u64 18446744073709551615\n")]
    [InlineData(7, "  v: !f64 0.1\n")]
    [InlineData(7, "  v: !bin AQID\n")]
    [InlineData(7, "  v: !bin\n    alignment: 16\n    value: AQID\n")]
    [InlineData(7, "  v: !null \n")]
    [InlineData(1, "  v: !path\n    positionX: 1\n    positionY: 2\n    positionZ: 3\n    normalX: 0\n    normalY: 1\n    normalZ: 0\n")]
    public async Task EachValueKind_RoundTripsThroughFile(int version, string body)
    {
        var file = BymlTestFiles.Open(BymlTestFiles.Sample());
        // Only "version: 7" in Header contains a 7, so the replace changes just the version; the
        // !path case uses version 1.
        var yaml = Header.Replace("7", version.ToString()) + body;

        await new BymlYamlTextEditorContent(file).Save(yaml);

        // Comparing the whole text checks each tag, value and layout exactly as they were written.
        Assert.Equal(yaml, (await new BymlYamlTextEditorContent(file).Load()).ReplaceLineEndings("\n"));
    }
}
