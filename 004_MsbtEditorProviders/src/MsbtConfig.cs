using AeonSake.NintendoTools.FileFormats.Msbt;
using MsbtEditor.Core;
using YamlDotNet.Serialization;
using ValueType = AeonSake.NintendoTools.FileFormats.Msbp.ValueType;

namespace MsbtEditor.Providers;

/// <summary>
/// Configuration of MSBT files: the attribute layout and control tags of a game.
/// </summary>
public sealed class MsbtConfig : ConfigBase
{
    /// <summary>
    /// Attributes in ATR1 order.
    /// </summary>
    public List<AttributeInfo> Attributes { get; set; } = [];

    /// <summary>
    /// Control tag definitions.
    /// </summary>
    public List<TagInfo> Tags { get; set; } = [];

    /// <summary>
    /// LBL1 bucket count written instead of the file's own.
    /// </summary>
    public int? FixedLabelGroups { get; set; }

    /// <summary>
    /// Line break written for each line break of message text.
    /// </summary>
    public string Newline { get; set; } = "\n";

    /// <summary>
    /// Attribute layout for the reader and writer.
    /// </summary>
    [YamlIgnore]
    public List<MsbtAttributeInfo> AttributeInfos { get; private set; } = [];

    /// <summary>
    /// Attribute descriptions by attribute name.
    /// </summary>
    [YamlIgnore]
    public Dictionary<string, string> AttributeDescriptions { get; private set; } = [];

    /// <summary>
    /// Names of the attributes of type Bool.
    /// </summary>
    [YamlIgnore]
    public HashSet<string> BoolAttributes { get; private set; } = [];

    /// <summary>
    /// Tag definitions for the tag formatter.
    /// </summary>
    [YamlIgnore]
    public List<MsbtTagInfo> TagInfos { get; private set; } = [];

    /// <summary>
    /// Formats control tags with <see cref="TagInfos"/>.
    /// </summary>
    [YamlIgnore]
    public MsbtTagFormatter TagFormatter { get; private set; } = new([]);

    /// <summary>
    /// Tag lookup by "name" or "name:type".
    /// </summary>
    [YamlIgnore]
    public MsbtTagMap TagMap => TagFormatter.TagMap;

    /// <inheritdoc/>
    public override void Validate(string configRoot)
    {
        AttributeInfos = Attributes.Select(a => new MsbtAttributeInfo
        {
            Name = a.Name,
            Type = Enum.Parse<ValueType>(a.Type, true),
            EnumValues = a.Values
        }).ToList();
        AttributeDescriptions = Attributes.ToDictionary(a => a.Name, a => a.Description);
        BoolAttributes = AttributeInfos.Where(a => a.Type == ValueType.Bool).Select(a => a.Name).ToHashSet();
        TagInfos = Tags.Select(t => new MsbtTagInfo
        {
            Name = t.Name,
            Description = t.Description,
            Group = t.Group,
            Type = t.Type,
            TypeIds = t.Types,
            TypeMap = ToValueMap(t.TypeMap),
            Arguments = t.Arguments.Select(a => new MsbtArgumentInfo
            {
                Name = a.Name,
                Description = a.Description,
                DataType = new MsbtDataType(a.DataType),
                ArrayLength = a.ArrayLength,
                ValueMap = ToValueMap(a.ValueMap)
            }).ToList(),
            Discard = t.Discard
        }).ToList();
        TagFormatter = new MsbtTagFormatter(TagInfos);
    }

    /// <inheritdoc/>
    public override void Merge(ConfigBase other)
    {
        if (other is not MsbtConfig config)
            return;

        MergeList(Attributes, config.Attributes);
        MergeList(Tags, config.Tags);
        FixedLabelGroups = config.FixedLabelGroups ?? FixedLabelGroups;
        Newline = config.Newline;
        base.Merge(other);
    }

    private static void MergeList<T>(List<T> items, List<T> others) where T : IMergeable<T>
    {
        foreach (var other in others)
        {
            var match = items.Find(item => item.CanMerge(other));
            if (match is null)
                items.Add(other);
            else
                match.Merge(other);
        }
    }

    private static MsbtValueMap ToValueMap(Dictionary<string, ValueInfo> values)
        => new(values.Select(v => new MsbtValueInfo(v.Key, v.Value.Name, v.Value.Description)));
}
