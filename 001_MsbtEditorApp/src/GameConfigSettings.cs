/*
 * Holds game config options: whether to check on start, and the last config used.
 */
namespace MsbtEditor.App;

internal sealed class GameConfigSettings
{
    public bool CheckOnStart { get; set; } = true;

    public string LastConfig { get; set; } = string.Empty;
}
