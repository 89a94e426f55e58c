/*
 * Blazor SVG icon that renders caller-supplied markup on a fixed 24 by 24 canvas, with rounded
 * stroke caps and joins and an adjustable stroke width.
 */
using System.Globalization;
using AeonSake.Blazor.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MsbtEditor.Core;

public sealed class CustomFileIcon : SvgIcon
{
    [Parameter]
    public string? Content { get; set; }
    
    /// <inheritdoc />
    [Parameter]
    public double StrokeWidth { get; set; } = 2.0;
    
    /// <inheritdoc />
    protected override int Width => 24;

    /// <inheritdoc />
    protected override int Height => 24;
    
    /// <inheritdoc />
    protected override string ViewBox => "0 0 24 24";
    
    /// <inheritdoc />
    protected override void AddAttributes(RenderTreeBuilder builder, ref int sequence)
    {
        // Invariant culture keeps a decimal point, so 1.5 is written "1.5" and not "1,5" under a
        // comma-decimal locale.
        builder.AddAttribute(sequence++, "stroke-width", StrokeWidth.ToString(CultureInfo.InvariantCulture));
        builder.AddAttribute(sequence++, "stroke-linecap", "round");
        builder.AddAttribute(sequence++, "stroke-linejoin", "round");
    }

    /// <inheritdoc />
    protected override void AddContent(RenderTreeBuilder builder, ref int sequence)
    {
        // Content is inserted as raw markup, not as escaped text, so its SVG elements are drawn
        // rather than shown as text.
        builder.AddMarkupContent(sequence, Content);
    }
}
