/*
 * Builds a render fragment for a Lucide icon component whose type is fixed at creation. Build
 * passes through the class, color and stroke width, falling back to the color chosen at creation
 * and a stroke width of 2.0.
 */
using AeonSake.Blazor.Icons;
using AeonSake.Blazor.Icons.Lucide;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MsbtEditor.Core;

public class LucideIconBuilder : IIconBuilder
{
    private readonly Type _type;
    private readonly string _color;
    
    /// <summary>
    /// Private, so instances come only from Create, whose constraint ensures the stored type is a
    /// LucideIcon.
    /// </summary>
    private LucideIconBuilder(Type type, string color)
    {
        _type = type;
        _color = color;
    }

    /// <inheritdoc />
    public RenderFragment Build(string? className, string? color, double? strokeWidth)
        => builder =>
        {
            builder.OpenComponent(0, _type);
            builder.AddComponentParameter(1, nameof(SvgIcon.Class), className);
            builder.AddComponentParameter(2, nameof(SvgIcon.Color), color ?? _color);
            builder.AddComponentParameter(3, nameof(SvgIcon.StrokeWidth), strokeWidth ?? 2.0);
            builder.CloseComponent();
        };
    
    public static LucideIconBuilder Create<T>() where T : LucideIcon
        => new(typeof(T), "currentColor");

    public static LucideIconBuilder Create<T>(string color) where T : LucideIcon 
        => new(typeof(T), color);
}
