// Stand-in for AeonSake.NintendoTools.FileFormats.Byml (no registry serves it): the container nodes.

namespace AeonSake.NintendoTools.FileFormats.Byml;

/// <summary>Base of the keyed BYML containers; enumerating it as <see cref="IBymlContainerNode"/> yields the values.</summary>
public abstract class BymlMapNode<TKey> : Dictionary<TKey, IBymlNode>, IBymlContainerNode where TKey : notnull
{
    /// <summary>Creates an empty map.</summary>
    protected BymlMapNode()
    {
    }

    /// <summary>Creates an empty map with room for capacity entries.</summary>
    protected BymlMapNode(int capacity) : base(capacity)
    {
    }

    /// <inheritdoc/>
    public abstract byte Type { get; }

    IEnumerator<IBymlNode> IEnumerable<IBymlNode>.GetEnumerator() => Values.GetEnumerator();
}

/// <summary>A dictionary with string keys (0xC1).</summary>
public class BymlDictionary : BymlMapNode<string>
{
    /// <summary>Creates an empty dictionary.</summary>
    public BymlDictionary()
    {
    }

    /// <summary>Creates an empty dictionary with room for capacity entries.</summary>
    public BymlDictionary(int capacity) : base(capacity)
    {
    }

    /// <inheritdoc/>
    public override byte Type => BymlNodeTypes.Dictionary;
}

/// <summary>A remapped dictionary with string keys (0xC4).</summary>
public sealed class BymlRemappedDictionary : BymlMapNode<string>
{
    /// <inheritdoc/>
    public override byte Type => BymlNodeTypes.RemappedDictionary;
}

/// <summary>A hash map with 32-bit hash keys (0x20).</summary>
public sealed class BymlHashMap32 : BymlMapNode<uint>
{
    /// <inheritdoc/>
    public override byte Type => BymlNodeTypes.HashMap32;
}

/// <summary>A hash map with 64-bit hash keys (0x21).</summary>
public sealed class BymlHashMap64 : BymlMapNode<ulong>
{
    /// <inheritdoc/>
    public override byte Type => BymlNodeTypes.HashMap64;
}

/// <summary>A remapped hash map with 32-bit hash keys (0x30).</summary>
public sealed class BymlRemappedHashMap32 : BymlMapNode<uint>
{
    /// <inheritdoc/>
    public override byte Type => BymlNodeTypes.RemappedHashMap32;
}

/// <summary>A remapped hash map with 64-bit hash keys (0x31).</summary>
public sealed class BymlRemappedHashMap64 : BymlMapNode<ulong>
{
    /// <inheritdoc/>
    public override byte Type => BymlNodeTypes.RemappedHashMap64;
}

/// <summary>An ordered list of nodes (0xC0).</summary>
public sealed class BymlArray : List<IBymlNode>, IBymlContainerNode
{
    /// <inheritdoc/>
    public byte Type => BymlNodeTypes.Array;
}
