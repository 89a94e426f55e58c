// Stand-in for AeonSake.NintendoTools.FileFormats.Msbt (no registry serves it): the MSBT message model.
namespace AeonSake.NintendoTools.FileFormats.Msbt;

/// <summary>Message text encoding of an LMS file; the numbers are the header's encoding byte.</summary>
public enum MsbtEncoding : byte
{
    Utf8 = 0,
    Utf16 = 1,
    Utf32 = 2
}

/// <summary>An MSBT message file: header fields and the messages in text order.</summary>
public sealed class MsbtFile
{
    /// <summary>Whether the file is big-endian.</summary>
    public bool BigEndian { get; set; }

    /// <summary>Format version from the header (3 or 4).</summary>
    public byte Version { get; set; } = 3;

    /// <summary>Message text encoding.</summary>
    public MsbtEncoding EncodingType { get; set; } = MsbtEncoding.Utf16;

    /// <summary>Number of LBL1 hash buckets (101 in official files).</summary>
    public int LabelGroups { get; set; } = 101;

    /// <summary>Whether the file has an ATR1 block.</summary>
    public bool HasAttributes { get; set; }

    /// <summary>Byte size of one ATR1 entry as read; the writer uses at least the size the attribute infos need.</summary>
    public int AttributeSize { get; set; }

    /// <summary>Whether the file has a TSY1 block.</summary>
    public bool HasStyles { get; set; }

    /// <summary>The messages, in TXT2 order.</summary>
    public IList<MsbtMessage> Messages { get; set; } = [];
}

/// <summary>One message: its label, its text with control tags as "{{...}}", its attributes and style index.</summary>
public sealed class MsbtMessage
{
    /// <summary>The LBL1 label.</summary>
    public string Label { get; set; } = string.Empty;

    /// <summary>The text, with control tags formatted by the tag formatter.</summary>
    public string Text { get; set; } = string.Empty;

    /// <summary>Attribute values by attribute name (byte, sbyte, ushort, short, uint, int, float or string; enums as names).</summary>
    public Dictionary<string, object?> AttributeData { get; } = [];

    /// <summary>The TSY1 style index.</summary>
    public int StyleIndex { get; set; }
}
