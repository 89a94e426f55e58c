/*
 * Supplies a fallback data folder named MsbtEditorData inside the system temp directory.
 */
namespace MsbtEditor.App;

internal sealed class DefaultFilePathProvider : FilePathProvider
{
    public override string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "MsbtEditorData");
}
