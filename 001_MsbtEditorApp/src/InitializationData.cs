/*
 * Carries the startup path list, which defaults to an empty array.
 */
namespace MsbtEditor.App;

internal sealed class InitializationData
{
    public string[] Paths { get; init; } = [];
}
