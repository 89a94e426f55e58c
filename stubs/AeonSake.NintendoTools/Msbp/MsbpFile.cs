// Stand-in for AeonSake.NintendoTools.FileFormats.Msbp (no registry serves it): the MSBP project model.
using AeonSake.NintendoTools.FileFormats.Msbt;

namespace AeonSake.NintendoTools.FileFormats.Msbp;

/// <summary>An MSBP message project: colours, attributes, tags, styles and source files.</summary>
public sealed class MsbpFile
{
    /// <summary>Whether the file is big-endian.</summary>
    public bool BigEndian { get; set; }

    /// <summary>Format version from the header.</summary>
    public byte Version { get; set; }

    /// <summary>Message encoding from the header.</summary>
    public MsbtEncoding EncodingType { get; set; }

    /// <summary>Colours (CLR1/CLB1).</summary>
    public MsbpColor[] Colors { get; set; } = [];

    /// <summary>Attribute definitions (ATI2/ALB1/ALI2).</summary>
    public MsbpAttribute[] Attributes { get; set; } = [];

    /// <summary>Tag groups by group id (TGG2/TAG2/TGP2/TGL2).</summary>
    public IReadOnlyDictionary<int, MsbpTagGroup> TagGroups { get; set; } = new Dictionary<int, MsbpTagGroup>();

    /// <summary>Text styles (SYL3/SLB1).</summary>
    public MsbpStyle[] Styles { get; set; } = [];

    /// <summary>Source file names (CTI1).</summary>
    public string[] SourceFiles { get; set; } = [];
}

/// <summary>An RGBA colour, named when CLB1 labels it.</summary>
public sealed class MsbpColor
{
    /// <summary>The CLB1 label, or null.</summary>
    public string? Name { get; set; }

    /// <summary>Red channel.</summary>
    public byte Red { get; set; }

    /// <summary>Green channel.</summary>
    public byte Green { get; set; }

    /// <summary>Blue channel.</summary>
    public byte Blue { get; set; }

    /// <summary>Alpha channel.</summary>
    public byte Alpha { get; set; }
}

/// <summary>A message attribute: its type, byte offset in an ATR1 entry and, for enums, its value names.</summary>
public sealed class MsbpAttribute
{
    /// <summary>The ALB1 label.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>The value type.</summary>
    public ValueType Type { get; set; }

    /// <summary>Byte offset in an ATR1 entry.</summary>
    public int Offset { get; set; }

    /// <summary>Value names of an enum attribute, else null.</summary>
    public string[]? EnumValues { get; set; }
}

/// <summary>A named group of control tags.</summary>
public sealed class MsbpTagGroup
{
    /// <summary>The group name.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>The tags; a tag's index is its tag type.</summary>
    public MsbpTag[] Tags { get; set; } = [];
}

/// <summary>A control tag; its index in the group is its tag type.</summary>
public sealed class MsbpTag
{
    /// <summary>The tag name.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>The parameters, in binary order.</summary>
    public MsbpTagParameter[] Parameters { get; set; } = [];
}

/// <summary>A tag parameter with its type and, for enums, its value names.</summary>
public sealed class MsbpTagParameter
{
    /// <summary>The parameter name.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>The value type.</summary>
    public ValueType Type { get; set; }

    /// <summary>Value names of an enum parameter, else null.</summary>
    public string[]? EnumValues { get; set; }
}

/// <summary>A text style.</summary>
public sealed class MsbpStyle
{
    /// <summary>The SLB1 label.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>Width of the text region.</summary>
    public int RegionWidth { get; set; }

    /// <summary>Number of lines.</summary>
    public int LineNumber { get; set; }

    /// <summary>Font index.</summary>
    public int FontIndex { get; set; }

    /// <summary>Index of the base colour in CLR1.</summary>
    public int BaseColorIndex { get; set; }
}
