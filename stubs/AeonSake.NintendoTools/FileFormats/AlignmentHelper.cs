// Part of the stand-in for AeonSake.NintendoTools.FileFormats: alignment arithmetic shared by the archive formats.
namespace AeonSake.NintendoTools.FileFormats;

internal static class AlignmentHelper
{
    internal static long Align(long value, int alignment) => (value + alignment - 1) / alignment * alignment;

    /// <summary>Compares each entry (in data order) with the end of the one before it, rounded up to its alignment.</summary>
    internal static List<AlignmentInfo> Check(IEnumerable<(string Name, int Alignment, long Start, long End)> entries, long dataStart)
    {
        var infos = new List<AlignmentInfo>();
        var previousEnd = dataStart;
        foreach (var (name, alignment, start, end) in entries.OrderBy(e => e.Start))
        {
            infos.Add(new AlignmentInfo { Name = name, Alignment = alignment, DataStart = start, DataEnd = end, ExpectedDataStart = Align(previousEnd, alignment), Padding = (int)(start - previousEnd) });
            previousEnd = end;
        }
        return infos;
    }
}
