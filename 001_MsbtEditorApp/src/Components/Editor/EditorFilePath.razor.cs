/*
 * Renders the current file's path as one div whose hover title repeats the same text, and renders
 * nothing when the layout setting hides paths or the path is empty. The path is cached in
 * OnParametersSet. A layout-settings subscription, added in OnInitialized and removed in Dispose,
 * re-renders the component so toggling the setting shows or hides the path at once.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MsbtEditor.Core;

namespace MsbtEditor.App.Components.Editor;

public partial class EditorFilePath : ComponentBase, IDisposable
{
    [Parameter][EditorRequired] public required FileData File { get; set; }
    
    [Inject] private ISettingsProvider<LayoutSettings> LayoutSettings { get; set; } = null!;
    
    private string _filePath = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!LayoutSettings.CurrentValue.ShowFilePath || string.IsNullOrEmpty(_filePath))
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "title", _filePath);
        // Adds the scoped-style attribute so this component's isolated CSS rules match the div.
        builder.AddAttribute(2, "b-efm3tind0m");
        builder.AddContent(3, _filePath);
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // The null-conditional also covers a null File, and a null path becomes empty, which makes
        // BuildRenderTree return without output.
        _filePath = File?.GetFilePath() ?? string.Empty;
    }

    protected override void OnInitialized()
    {
        LayoutSettings.SettingsChanged += OnSettingsChanged;
    }
    
    private void OnSettingsChanged(object? sender, EventArgs args)
    {
        // InvokeAsync runs StateHasChanged on the component's dispatcher, so the settings event
        // can be raised from outside the render context.
        InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        LayoutSettings.SettingsChanged -= OnSettingsChanged;
    }
}
