// Stand-in for the AeonSake.Blazor.Icons package (no registry serves it): the icon surface the
// editor uses. Icons are missing art, so every icon renders a blank 24x24 svg carrying its class.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace AeonSake.Blazor.Icons;

/// <summary>Builds an icon as a render fragment.</summary>
public interface IIconBuilder
{
    RenderFragment Build(string? className = null, string? color = null, double? strokeWidth = null);
}

/// <summary>Base of all svg icon components.</summary>
public abstract class SvgIcon : ComponentBase
{
    [Parameter] public string? Class { get; set; }
    [Parameter] public string? Color { get; set; }
    [Parameter] public string? Stroke { get; set; }

    // Not a parameter here: subclasses declare the parameter themselves.
    public virtual double StrokeWidth { get; set; } = 2;

    protected virtual int Width => 24;
    protected virtual int Height => 24;
    protected virtual string ViewBox => "0 0 24 24";

    protected virtual void AddAttributes(RenderTreeBuilder builder, ref int sequence) { }
    protected virtual void AddContent(RenderTreeBuilder builder, ref int sequence) { }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var seq = 0;
        builder.OpenElement(seq++, "svg");
        builder.AddAttribute(seq++, "xmlns", "http://www.w3.org/2000/svg");
        builder.AddAttribute(seq++, "width", Width);
        builder.AddAttribute(seq++, "height", Height);
        builder.AddAttribute(seq++, "viewBox", ViewBox);
        builder.AddAttribute(seq++, "fill", "none");
        builder.AddAttribute(seq++, "stroke", Stroke ?? Color ?? "currentColor");
        builder.AddAttribute(seq++, "class", Class);
        seq = 20;
        AddAttributes(builder, ref seq);
        seq = 40;
        AddContent(builder, ref seq);
        builder.CloseElement();
    }
}
