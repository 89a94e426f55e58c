/*
 * Contract for file data that can asynchronously produce a list of alignment results.
 */
using AeonSake.NintendoTools.FileFormats;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MsbtEditor.Providers;

public interface IAlignedContainerFileData
{
    Task<List<AlignmentInfo>> CheckAlignment();
}
