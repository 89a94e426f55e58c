/*
 * Overlays one alignment table onto another. The other table's default wins, and each of its
 * extension and hash entries replaces the matching entry, while entries that exist only in the
 * target stay.
 */
using AeonSake.NintendoTools.FileFormats;

namespace MsbtEditor.Providers
{
    internal static class AlignmentTableExtensions
    {
        public static void Merge(this AlignmentTable table, AlignmentTable other)
        {
            table.Default = other.Default;

            foreach (var (extension, value) in other.Extensions)
            {
                // Removing first lets Add store the new value for a key that is already present.
                table.Remove(extension);
                table.Add(extension, value);
            }

            foreach (var (hash, value) in other.Hashes)
            {
                table.Remove(hash);
                table.Add(hash, value);
            }
        }
    }
}
