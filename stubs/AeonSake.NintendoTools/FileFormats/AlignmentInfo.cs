// Stand-in for AeonSake.NintendoTools.FileFormats.AlignmentInfo (no registry serves it).
namespace AeonSake.NintendoTools.FileFormats;

/// <summary>Where one archive entry starts compared with where its alignment says it should start.</summary>
public class AlignmentInfo
{
    /// <summary>Entry name (path inside the archive).</summary>
    public string Name { get; internal init; } = "";

    /// <summary>Absolute offset of the entry data.</summary>
    public long DataStart { get; internal init; }

    /// <summary>End of the previous entry (or start of the data section) rounded up to the alignment.</summary>
    public long ExpectedDataStart { get; internal init; }

    /// <summary>Absolute offset after the entry data.</summary>
    public long DataEnd { get; internal init; }

    /// <summary>Length of the entry data.</summary>
    public long DataLength => DataEnd - DataStart;

    /// <summary>Bytes between the previous entry (or start of the data section) and this entry.</summary>
    public int Padding { get; internal init; }

    /// <summary>Alignment the table gives this entry.</summary>
    public int Alignment { get; internal init; }

    /// <summary>Whether the entry starts exactly where expected.</summary>
    public bool IsValid => DataStart == ExpectedDataStart;
}
