using AeonSake.NintendoTools.FileFormats.Msbt;
using MsbtEditor.Core;
using MsbtEditor.Providers;
using YamlDotNet.Serialization;

namespace MsbtEditor.Tests.Providers.Msbt;

/// <summary>
/// MSBT files made in memory for the tests, with a game config naming their tags and attributes.
/// </summary>
internal static class MsbtTestFiles
{
    /// <summary>
    /// The game config's MSBT section, as written in a game config file.
    /// </summary>
    public const string ConfigYaml = """
        Attributes:
        - Name: flag
          Description: Shown once
          Type: Bool
        - Name: kind
          Type: Enum
          Values: [Normal, Shout]
        - Name: note
          Type: String
        Tags:
        - Name: color
          Description: Text color
          Group: 0
          Type: 3
          Arguments:
          - Name: name
            Description: Color name
            DataType: u16
            ValueMap:
              0: {Name: red}
              1: {Name: blue, Description: Cool color}
        - Name: size
          Description: Text size
          Group: 0
          TypeMap:
            2: {Name: big, Description: Large text}
            4: {Name: small}
          Arguments:
          - Name: percent
            DataType: u16
          - Name: padding
            DataType: pad
        - Name: icon
          Description: Button icon
          Group: 1
          Types: [5, 6]
          Arguments:
          - Name: pos
            DataType: s16
            ArrayLength: 2
          - Name: on
            DataType: bool
          - Name: label
            DataType: str
          - Name: scale
            DataType: f32
          - Name: mask
            DataType: hex
        """;

    /// <summary>
    /// The config read from <see cref="ConfigYaml"/> and validated.
    /// </summary>
    public static MsbtConfig Config()
    {
        var config = new DeserializerBuilder().Build().Deserialize<MsbtConfig>(ConfigYaml);
        config.Validate(string.Empty);
        return config;
    }

    /// <summary>
    /// One message with a tag pair, a typed tag and the three attributes.
    /// </summary>
    public static MsbtFile Sample(bool bigEndian = false)
    {
        var message = new MsbtMessage { Label = "Greeting", Text = "Hello {{color name=\"red\"}}world{{/color}}!\n{{size:big percent=\"150\"}}Big" };
        message.AttributeData["flag"] = (byte)1;
        message.AttributeData["kind"] = "Shout";
        message.AttributeData["note"] = "a note";
        return new MsbtFile { BigEndian = bigEndian, HasAttributes = true, Messages = [message, new MsbtMessage { Label = "Empty" }] };
    }

    /// <summary>
    /// The file's bytes as the game writes them.
    /// </summary>
    public static byte[] Write(MsbtFile file)
    {
        var config = Config();
        using var stream = new MemoryStream();
        new MsbtFileWriter { Attributes = config.AttributeInfos, TagFormatter = config.TagFormatter }.Write(file, stream);
        return stream.ToArray();
    }

    /// <summary>
    /// Opens the file as the editor does, with the test game config.
    /// </summary>
    public static MsbtFileData Open(MsbtFile file) => Open(Write(file));

    /// <summary>
    /// Stores the bytes in a new file on disk and opens it as the editor does, with the test game config.
    /// </summary>
    public static MsbtFileData Open(byte[] bytes)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("msbt").FullName, "test.msbt");
        File.WriteAllBytes(path, bytes);
        return new(new FixedConfigProvider<MsbtConfig>(Config()), new FileStorageProvider(path), null);
    }

    /// <summary>
    /// The text editor content of the file.
    /// </summary>
    public static MsbtTextEditorContent Content(MsbtFileData file) => new(file, new FixedConfigProvider<MsbtConfig>(Config()));

    /// <summary>
    /// Reads stored bytes with the test config, as another program would.
    /// </summary>
    public static MsbtFile Read(byte[] bytes)
    {
        var config = Config();
        return new MsbtFileReader { Attributes = config.AttributeInfos, TagFormatter = config.TagFormatter }.Read(new MemoryStream(bytes));
    }
}
