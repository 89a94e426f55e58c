/*
 * Builds a render fragment that shows a CustomFileIcon with fixed SVG content. When the caller
 * passes null, it uses the default color and a 2.0 stroke width.
 */
using AeonSake.Blazor.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MsbtEditor.Core;

public class CustomFileIconBuilder(string content, string defaultColor = "currentColor") : IIconBuilder
{
    public RenderFragment Build(string? className, string? color, double? strokeWidth)
        => builder =>
        {
            builder.OpenComponent<CustomFileIcon>(0);
            builder.AddComponentParameter(1, nameof(CustomFileIcon.Class), className);
            // The color feeds the Stroke parameter. The default "currentColor" makes the outline
            // follow the surrounding text color.
            builder.AddComponentParameter(2, nameof(CustomFileIcon.Stroke), color ?? defaultColor);
            builder.AddComponentParameter(3, nameof(CustomFileIcon.StrokeWidth), strokeWidth ?? 2.0);
            builder.AddComponentParameter(4, nameof(CustomFileIcon.Content), content);
            builder.CloseComponent();
        };
}
