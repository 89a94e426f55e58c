// Stand-in for AeonSake.NintendoTools.FileFormats.Msbt (no registry serves it): attribute, tag, argument and value
// definitions that a configuration hands to the MSBT reader, writer and tag formatter.
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using ValueType = AeonSake.NintendoTools.FileFormats.Msbp.ValueType;

namespace AeonSake.NintendoTools.FileFormats.Msbt;

/// <summary>One ATR1 attribute; attributes are laid out in list order, each taking its type's size.</summary>
public sealed class MsbtAttributeInfo
{
    /// <summary>The attribute name (the AttributeData key).</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>The value type, which sets the byte size.</summary>
    public ValueType Type { get; set; }

    /// <summary>Value names of an <see cref="ValueType.Enum"/> attribute, by index.</summary>
    public IList<string> EnumValues { get; set; } = [];

    internal int Size => Type switch
    {
        ValueType.UInt16 or ValueType.Int16 => 2,
        ValueType.UInt32 or ValueType.Int32 or ValueType.Float or ValueType.String => 4,
        _ => 1
    };
}

/// <summary>A control tag definition: its group and the tag types it covers.</summary>
public sealed class MsbtTagInfo
{
    /// <summary>The name written in the text.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>Help text.</summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>The tag group number.</summary>
    public int Group { get; set; }

    /// <summary>The one type this tag is; when set (0 or more) the text carries no type.</summary>
    public int Type { get; set; } = -1;

    /// <summary>Named types ("name:typeName"); values are type numbers.</summary>
    public MsbtValueMap TypeMap { get; set; } = new();

    /// <summary>Allowed type numbers ("name:5") when there is no type map; none allows any type of the group.</summary>
    public IList<int> TypeIds { get; set; } = [];

    /// <summary>The arguments, in binary order.</summary>
    public IList<MsbtArgumentInfo> Arguments { get; set; } = [];

    /// <summary>Drops parameter bytes that follow the arguments instead of keeping the tag as raw bytes.</summary>
    public bool Discard { get; set; }

    /// <summary>Whether this definition covers the given tag type.</summary>
    internal bool Covers(int type) =>
        Type >= 0 ? type == Type :
        TypeMap.Count > 0 ? TypeMap.TryGetByValue(type.ToString(CultureInfo.InvariantCulture), out _) :
        TypeIds.Count == 0 || TypeIds.Contains(type);
}

/// <summary>One argument of a control tag.</summary>
public sealed class MsbtArgumentInfo
{
    /// <summary>The name written in the text.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>Help text.</summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>The binary type.</summary>
    public MsbtDataType DataType { get; set; } = new("u8");

    /// <summary>Number of values of an array argument, written "[a,b]"; 0 for a single value.</summary>
    public int ArrayLength { get; set; }

    /// <summary>Names for values.</summary>
    public MsbtValueMap ValueMap { get; set; } = new();

    /// <summary>Padding arguments ("pad") are written as zero bytes and left out of the text.</summary>
    public bool IsPadding => DataType.Name == "pad";
}

/// <summary>Binary type of a tag argument, by name.</summary>
public sealed class MsbtDataType
{
    private static readonly string[] Names = ["bool", "u8", "s8", "u16", "s16", "u32", "s32", "u64", "s64", "f32", "f64", "hex", "bin", "str", "pad"];

    /// <summary>Creates a type from its name: bool, u8, s8, u16, s16, u32, s32, u64, s64, f32, f64,
    /// hex (u8 as 0x..), bin (u8 as 0b...), str (16-bit byte length and text in the message encoding) or pad (a zero byte).</summary>
    public MsbtDataType(string name)
    {
        if (!Names.Contains(name)) throw new ArgumentException($"Unknown tag argument type \"{name}\".", nameof(name));
        Name = name;
    }

    /// <summary>The type name.</summary>
    public string Name { get; }
}

/// <summary>A value with an optional name and description.</summary>
public sealed class MsbtValueInfo(string value, string name, string description)
{
    /// <summary>The value as text (decimal, 0x hex or 0b binary for numbers).</summary>
    public string Value { get; } = value;

    /// <summary>The name, or empty.</summary>
    public string Name { get; } = name;

    /// <summary>Help text.</summary>
    public string Description { get; } = description;

    /// <summary>The name, or the value when there is no name; this is what the text shows.</summary>
    public string NameOrValue => string.IsNullOrEmpty(Name) ? Value : Name;
}

/// <summary>Named values of a tag type or argument.</summary>
public sealed class MsbtValueMap(IEnumerable<MsbtValueInfo> items) : IEnumerable<MsbtValueInfo>
{
    private readonly List<MsbtValueInfo> _items = [.. items];

    /// <summary>Creates an empty map.</summary>
    public MsbtValueMap() : this([])
    {
    }

    /// <summary>Number of values.</summary>
    public int Count => _items.Count;

    /// <summary>Finds a value by the text the editor shows (name or value), ignoring case.</summary>
    public bool TryGetValue(string nameOrValue, [MaybeNullWhen(false)] out MsbtValueInfo item)
    {
        item = _items.Find(i => i.NameOrValue.Equals(nameOrValue, StringComparison.OrdinalIgnoreCase));
        return item is not null;
    }

    /// <summary>Finds a value by its value text, comparing numbers by value.</summary>
    internal bool TryGetByValue(string value, [MaybeNullWhen(false)] out MsbtValueInfo item)
    {
        var isNumber = MsbtTagFormatter.TryParseInteger(value, out var number);
        item = _items.Find(i => i.Value.Equals(value, StringComparison.OrdinalIgnoreCase) ||
                                isNumber && MsbtTagFormatter.TryParseInteger(i.Value, out var other) && other == number);
        return item is not null;
    }

    /// <inheritdoc/>
    public IEnumerator<MsbtValueInfo> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>Looks up tag definitions by "name" or "name:type" (ignoring case) and by group and type.</summary>
public sealed class MsbtTagMap
{
    private readonly List<MsbtTagInfo> _tags;

    /// <summary>Creates a map of the given tag definitions.</summary>
    public MsbtTagMap(IEnumerable<MsbtTagInfo> tags) => _tags = [.. tags];

    /// <summary>Finds a tag by "name" or "name:type"; a bare name gives the first tag of that name.</summary>
    public bool TryGet(string key, [MaybeNullWhen(false)] out MsbtTagInfo tag)
    {
        var separator = key.IndexOf(':');
        if (separator >= 0) return TryResolve(key[..separator], key[(separator + 1)..], out tag, out _);
        tag = _tags.Find(t => t.Name.Equals(key, StringComparison.OrdinalIgnoreCase));
        return tag is not null;
    }

    /// <summary>Finds the tag for a name and optional type text, with the type number it stands for.</summary>
    internal bool TryResolve(string name, string? typeText, [MaybeNullWhen(false)] out MsbtTagInfo tag, out ushort type)
    {
        type = 0;
        foreach (var candidate in _tags)
        {
            if (!candidate.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) continue;
            if (typeText is null)
            {
                if (candidate.Type < 0) continue;
                type = (ushort)candidate.Type;
            }
            else
            {
                var value = candidate.TypeMap.TryGetValue(typeText, out var item) ? item.Value : typeText;
                if (candidate.Type >= 0 || !MsbtTagFormatter.TryParseInteger(value, out var number) || !candidate.Covers((int)number)) continue;
                type = (ushort)number;
            }
            tag = candidate;
            return true;
        }
        tag = null;
        return false;
    }

    /// <summary>Finds the tag for a binary group and type.</summary>
    internal MsbtTagInfo? Find(ushort group, ushort type) => _tags.Find(t => t.Group == group && t.Covers(type));
}
