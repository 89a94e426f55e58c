using Microsoft.AspNetCore.Components;

namespace MsbtEditor.Core.Components.Options;

/// <summary>
/// A component that renders one settings entry.
/// </summary>
public interface IOptionsComponent : IComponent;
