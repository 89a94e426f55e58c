/*
 * Checks the rules the MSBT text keeps between the editor and the stored bytes: which tag forms
 * round-trip, which unknown tags or values are refused on save, how boolean attributes are read
 * and written, and that header fields survive. It also covers how malformed text is reported and
 * how an inherited game config merges into its parent. Most tests open the sample through
 * MsbtTestFiles, replace part of the loaded text, save, and read the bytes back with a separate
 * reader.
 */
using AeonSake.NintendoTools.FileFormats.Msbt;
using MsbtEditor.Core;
using MsbtEditor.Providers;
using YamlDotNet.Serialization;

namespace MsbtEditor.Tests.Providers.Msbt;

public class MsbtTextRulesTests
{
    /// <summary>
    /// The cases cover a value-mapped argument, a type-map name, and every argument data type
    /// including an array. They also cover a closing tag with a numeric type, a tag the config
    /// lacks written as group:type with raw hex data, a number that is not a mapped name, and text
    /// holding a --- line.
    /// </summary>
    [Theory]
    [InlineData("{{color name=\"blue\"}}a{{/color}}")]
    [InlineData("{{size:small percent=\"50\"}}")]
    [InlineData("{{icon:6 pos=\"[-3,4]\" on=\"true\" label=\"Ok\" scale=\"1.5\" mask=\"0x0F\"}}")]
    [InlineData("{{/icon:5}}")]
    [InlineData("{{7:9 data=\"0x0102\"}}{{/7:9}}")]
    [InlineData("{{color name=\"7\"}}")]
    [InlineData("line\n---\n\nend\n")]
    public async Task EveryTagForm_SaveAndReopen_KeepsText(string messageText)
    {
        var file = MsbtTestFiles.Open(MsbtTestFiles.Sample());
        // A --- line inside message text is written as {{---}} in the editor text so that it is
        // not read as a block separator; the stored text keeps the plain --- line.
        var text = (await MsbtTestFiles.Content(file).Load()).Replace("Hello {{color name=\"red\"}}world{{/color}}!\n{{size:big percent=\"150\"}}Big",
            messageText.Replace("\n---\n", "\n{{---}}\n"));

        await MsbtTestFiles.Content(file).Save(text);

        Assert.Equal(messageText, MsbtTestFiles.Read(await FileBytes.Read(file, true)).Messages[0].Text);
        Assert.Equal(text, await MsbtTestFiles.Content(file).Load());
    }

    /// <summary>
    /// Each case names something the config lacks: an unknown tag, a size type name missing from
    /// its type map, and a colour name missing from the value map.
    /// </summary>
    [Theory]
    [InlineData("{{shake}}")]
    [InlineData("{{size:huge percent=\"1\"}}")]
    [InlineData("{{color name=\"x\"}}")]
    public async Task UnknownTagOrValue_OnSave_ThrowsAndKeepsFile(string tag)
    {
        var file = MsbtTestFiles.Open(MsbtTestFiles.Sample());
        var before = await FileBytes.Read(file, true);
        var text = (await MsbtTestFiles.Content(file).Load()).Replace("world", tag);

        await Assert.ThrowsAsync<InvalidDataException>(() => MsbtTestFiles.Content(file).Save(text));

        Assert.Equal(before, await FileBytes.Read(file, true));
    }

    /// <summary>
    /// Both digits and words are accepted, with case ignored for words; 1 and TRUE store byte 1,
    /// while 0 and False store byte 0.
    /// </summary>
    [Theory]
    [InlineData("1", 1)]
    [InlineData("TRUE", 1)]
    [InlineData("0", 0)]
    [InlineData("False", 0)]
    public async Task BoolAttribute_AcceptsWordsAndDigits(string value, byte stored)
    {
        var file = MsbtTestFiles.Open(MsbtTestFiles.Sample());
        var text = (await MsbtTestFiles.Content(file).Load()).Replace("flag: true", "flag: " + value);

        await MsbtTestFiles.Content(file).Save(text);

        Assert.Equal(stored, MsbtTestFiles.Read(await FileBytes.Read(file, true)).Messages[0].AttributeData["flag"]);
    }

    [Fact]
    public async Task BoolAttributeHoldingOtherByte_OnOpen_Throws()
    {
        var sample = MsbtTestFiles.Sample();
        // A bool attribute byte other than 0 or 1 is refused as soon as the file is loaded as
        // text.
        sample.Messages[0].AttributeData["flag"] = (byte)2;

        var error = await Assert.ThrowsAsync<InvalidDataException>(() => MsbtTestFiles.Content(MsbtTestFiles.Open(sample)).Load());

        Assert.Equal("Datatype of attribute \"flag\" is not a valid boolean.", error.Message);
    }

    /// <summary>
    /// The cases cover both byte orders and both encodings, each with its own version.
    /// </summary>
    [Theory]
    [InlineData(false, MsbtEncoding.Utf16, 3)]
    [InlineData(true, MsbtEncoding.Utf16, 3)]
    [InlineData(true, MsbtEncoding.Utf8, 4)]
    public async Task HeaderFields_SurviveTextRoundTrip(bool bigEndian, MsbtEncoding encoding, byte version)
    {
        var sample = MsbtTestFiles.Sample(bigEndian);
        sample.EncodingType = encoding;
        sample.Version = version;
        // These values differ from the sample's 101 label groups and attribute size 6, so the test
        // shows they are kept rather than reset.
        sample.LabelGroups = 7;
        sample.AttributeSize = 12;
        sample.HasStyles = true;
        sample.Messages[1].StyleIndex = 5;
        var file = MsbtTestFiles.Open(sample);

        // Saving the unedited loaded text must write back every header field as it was read.
        await MsbtTestFiles.Content(file).Save(await MsbtTestFiles.Content(file).Load());

        var stored = MsbtTestFiles.Read(await FileBytes.Read(file, true));
        Assert.Equal((bigEndian, encoding, version, 7, true, 12, true, 5),
            (stored.BigEndian, stored.EncodingType, stored.Version, stored.LabelGroups, stored.HasAttributes, stored.AttributeSize, stored.HasStyles, stored.Messages[1].StyleIndex));
        Assert.Equal(sample.Messages[0].Text, stored.Messages[0].Text);
    }

    /// <summary>
    /// Errors name the text line: an unclosed --- block, an unknown field inside a block, and a
    /// line outside any block that is not in name: value form.
    /// </summary>
    [Theory]
    [InlineData("---\nlabel: A\n", "Line 2: block is not closed.")]
    [InlineData("---\nname: A\n---\n", "Line 2: unknown field \"name\".")]
    [InlineData("text\n", "Line 1: \"text\" is not a \"name: value\" line.")]
    public void MalformedText_Throws(string text, string message)
    {
        Assert.Equal(message, Assert.Throws<InvalidDataException>(() => TextConverter.DeserializeMsbt(text)).Message);
    }

    [Fact]
    public void InheritedConfig_MergesAttributesAndTags()
    {
        var deserializer = new DeserializerBuilder().Build();
        // The parent holds the test config. The child redefines flag as a Byte, adds the extra
        // attribute, and adds the tags hue and ruby.
        var parent = new MsbtEditor.Core.GameConfig { Configs = new ConfigCollection { ["Msbt"] = new SingleOrArray<ConfigBase>(MsbtTestFiles.Config()) } };
        var child = deserializer.Deserialize<MsbtConfig>("""
            Attributes:
            - {Name: flag, Description: Changed, Type: Byte}
            - {Name: extra, Type: UInt16}
            Tags:
            - {Name: hue, Group: 0, Type: 3}
            - {Name: ruby, Group: 2, Type: 0}
            """);

        parent.Merge(new MsbtEditor.Core.GameConfig { Configs = new ConfigCollection { ["Msbt"] = new SingleOrArray<ConfigBase>(child) } });
        parent.Validate(string.Empty);

        var merged = parent.Configs.Get<MsbtConfig>("msbt").FindMatch("a.msbt");
        // Attributes keep the parent's order and append new ones; a child entry with an existing
        // name replaces it in place, as flag's changed description shows.
        Assert.Equal(["flag", "kind", "note", "extra"], merged.AttributeInfos.Select(a => a.Name));
        Assert.Equal("Changed", merged.AttributeDescriptions["flag"]);
        // Since flag is now a Byte, no boolean attributes remain.
        Assert.Empty(merged.BoolAttributes);
        // hue has the same group 0 and type 3 as color and takes its place, so tags are matched by
        // group and type rather than by name; ruby is appended.
        Assert.Equal(["hue", "size", "icon", "ruby"], merged.TagInfos.Select(t => t.Name));
        Assert.True(merged.TagMap.TryGet("hue", out _));
    }
}
