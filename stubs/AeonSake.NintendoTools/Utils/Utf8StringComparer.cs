// Stand-in for AeonSake.NintendoTools.Utils (no registry serves it).
using System.Text;

namespace AeonSake.NintendoTools.Utils;

/// <summary>Orders strings by their UTF-8 bytes, as binary-searched string tables expect.</summary>
public sealed class Utf8StringComparer : IComparer<string>
{
    /// <summary>The shared instance.</summary>
    public static Utf8StringComparer Instance { get; } = new();

    /// <inheritdoc/>
    public int Compare(string? x, string? y) =>
        Encoding.UTF8.GetBytes(x ?? string.Empty).AsSpan().SequenceCompareTo(Encoding.UTF8.GetBytes(y ?? string.Empty));
}
