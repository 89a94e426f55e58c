/*
 * Presents a BYML file as YAML text. Load fetches the file's model and serializes it, and Save
 * parses edited text back into a BymlFile and hands it to the file to store. Both directions share
 * one type converter and camel-case naming, built once in the static constructor. Read-only state
 * follows the file's.
 */
using AeonSake.NintendoTools.FileFormats.Byml;
using AeonSake.NintendoTools.Serializers;
using AeonSake.NintendoTools.Serializers.Byml;
using MsbtEditor.Editors;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using YamlDotNet.Serialization.NodeTypeResolvers;

namespace MsbtEditor.Providers;

/// <summary>
/// A byml file rendered in YAML format.
/// </summary>
/// <param name="file">File to display.</param>
internal sealed class BymlYamlTextEditorContent(BymlFileData file) : ITextEditorContent
{
    private static readonly ISerializer Serializer;
    private static readonly IDeserializer Deserializer;

    /// <inheritdoc/>
    public bool IsReadOnly => file.IsReadOnly;

    /// <inheritdoc/>
    public async Task<string> Load()
    {
        var model = await file.LoadModel();
        return Serializer.Serialize(model);
    }

    /// <inheritdoc/>
    public async Task Save(string content)
    {
        // A malformed document throws here, before anything reaches the file.
        var model = Deserializer.Deserialize<BymlFile>(content);
        await file.SaveModel(model);
    }

    static BymlYamlTextEditorContent()
    {
        // One converter instance serves both builders, so written and read YAML map BYML nodes the
        // same way.
        var converter = new BymlYamlTypeConverter();
        Serializer = new SerializerBuilder()
            .WithNamingConvention(CamelCaseNamingConvention.Instance)
            .WithIndentedSequences()
            .WithTypeConverter(converter)
            .Build();
        // Indented sequences only shape emitted text, so the deserializer omits that option.
        Deserializer = new DeserializerBuilder()
            .WithNamingConvention(CamelCaseNamingConvention.Instance)
            .WithTypeConverter(converter)
            // The converter reads the node tags itself, including a tag on the root node.
            .WithoutNodeTypeResolver<PreventUnknownTagsNodeTypeResolver>()
            .Build();
    }
}
