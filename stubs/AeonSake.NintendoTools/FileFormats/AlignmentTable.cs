// Stand-in for AeonSake.NintendoTools.FileFormats.AlignmentTable (no registry serves it).
namespace AeonSake.NintendoTools.FileFormats;

/// <summary>Alignment rules for archive entries: by name hash first, then by file extension, then the default.</summary>
public class AlignmentTable
{
    private readonly Dictionary<string, int> _extensions = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<uint, int> _hashes = [];

    /// <summary>Alignment of entries no rule matches.</summary>
    public int Default { get; set; } = 4;

    /// <summary>Alignments by file extension (with or without the leading dot).</summary>
    public IReadOnlyDictionary<string, int> Extensions => _extensions;

    /// <summary>Alignments by entry name hash (the format's own name hash).</summary>
    public IReadOnlyDictionary<uint, int> Hashes => _hashes;

    /// <summary>Sets the alignment of an extension.</summary>
    public void Add(string extension, int alignment) => _extensions[extension] = alignment;

    /// <summary>Sets the alignment of a name hash.</summary>
    public void Add(uint hash, int alignment) => _hashes[hash] = alignment;

    /// <summary>Removes the rule of an extension.</summary>
    public bool Remove(string extension) => _extensions.Remove(extension);

    /// <summary>Removes the rule of a name hash.</summary>
    public bool Remove(uint hash) => _hashes.Remove(hash);

    internal int GetAlignment(string name, uint hash)
    {
        var extension = Path.GetExtension(name).TrimStart('.');
        var found = _hashes.TryGetValue(hash, out var alignment) || _extensions.TryGetValue(extension, out alignment) || _extensions.TryGetValue("." + extension, out alignment);
        return Math.Max(found ? alignment : Default, 1);
    }
}
