// Stand-in for AeonSake.NintendoTools.FileFormats.Byml (no registry serves it): the value (leaf) nodes.
namespace AeonSake.NintendoTools.FileFormats.Byml;

/// <summary>A string value (0xA0).</summary>
public sealed class BymlStringValue : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.String;

    /// <summary>The value.</summary>
    public string Value { get; set; } = string.Empty;
}

/// <summary>A boolean value (0xD0).</summary>
public sealed class BymlBoolValue : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.Bool;

    /// <summary>The value.</summary>
    public bool Value { get; set; }
}

/// <summary>A signed 32-bit integer (0xD1).</summary>
public sealed class BymlInt32Value : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.Int32;

    /// <summary>The value.</summary>
    public int Value { get; set; }
}

/// <summary>A 32-bit float (0xD2).</summary>
public sealed class BymlSingleValue : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.Single;

    /// <summary>The value.</summary>
    public float Value { get; set; }
}

/// <summary>An unsigned 32-bit integer (0xD3).</summary>
public sealed class BymlUInt32Value : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.UInt32;

    /// <summary>The value.</summary>
    public uint Value { get; set; }
}

/// <summary>A signed 64-bit integer (0xD4).</summary>
public sealed class BymlInt64Value : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.Int64;

    /// <summary>The value.</summary>
    public long Value { get; set; }
}

/// <summary>An unsigned 64-bit integer (0xD5).</summary>
public sealed class BymlUInt64Value : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.UInt64;

    /// <summary>The value.</summary>
    public ulong Value { get; set; }
}

/// <summary>A 64-bit float (0xD6).</summary>
public sealed class BymlDoubleValue : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.Double;

    /// <summary>The value.</summary>
    public double Value { get; set; }
}

/// <summary>A null value (0xFF).</summary>
public sealed class BymlNullValue : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.Null;
}

/// <summary>Binary data (0xA1, version 4+).</summary>
public sealed class BymlBinaryData : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.Binary;

    /// <summary>The value.</summary>
    public byte[] Value { get; set; } = [];
}

/// <summary>Binary data whose start is aligned (0xA2, version 5+).</summary>
public sealed class BymlAlignedBinaryData : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.AlignedBinary;

    /// <summary>The value.</summary>
    public byte[] Value { get; set; } = [];

    /// <summary>The alignment of the data's start in the file.</summary>
    public int Alignment { get; set; }
}

/// <summary>A path point: position and normal (0xA1 index into the path table, version 1 only).</summary>
public sealed class BymlPathData : IBymlNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.Path;

    /// <summary>Position X.</summary>
    public float PositionX { get; set; }

    /// <summary>Position Y.</summary>
    public float PositionY { get; set; }

    /// <summary>Position Z.</summary>
    public float PositionZ { get; set; }

    /// <summary>Normal X.</summary>
    public float NormalX { get; set; }

    /// <summary>Normal Y.</summary>
    public float NormalY { get; set; }

    /// <summary>Normal Z.</summary>
    public float NormalZ { get; set; }
}
