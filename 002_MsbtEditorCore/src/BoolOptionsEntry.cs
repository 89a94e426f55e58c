/*
 * Describes one on/off option for the options UI. The caller supplies a title, a getter and a
 * setter, and the entry renders through ToggleOptions by default.
 */
using MsbtEditor.Core.Components.Options;

namespace MsbtEditor.Core;

public class BoolOptionsEntry : IOptionsEntry<bool>
{
    public required string Title { get; init; }
    
    public string Description { get; init; } = string.Empty;

    public required Func<bool> GetValue { get; init; }
    
    public required Action<bool> SetValue { get; init; }
    
    public TypeWrapper<IOptionsComponent> Component { get; init; } = TypeWrapper<IOptionsComponent>.From<ToggleOptions>();
}
