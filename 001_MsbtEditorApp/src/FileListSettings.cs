/*
 * Holds file list options, with a virtualization threshold that defaults to 100.
 */
namespace MsbtEditor.App;

internal sealed class FileListSettings
{
    public int VirtualizationThreshold { get; set; } = 100;
}
