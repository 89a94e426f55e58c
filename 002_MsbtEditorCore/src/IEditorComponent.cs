using Microsoft.AspNetCore.Components;

namespace MsbtEditor.Core;

/// <summary>
/// A component that shows editor data.
/// </summary>
public interface IEditorComponent : IComponent
{
    /// <summary>
    /// The data to show.
    /// </summary>
    IEditorData EditorData { get; set; }

    /// <summary>
    /// Moves the input focus into the editor.
    /// </summary>
    Task Focus();
}
