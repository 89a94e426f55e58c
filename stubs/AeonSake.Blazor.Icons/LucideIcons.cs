// Stand-in for the AeonSake.Blazor.Icons.Lucide icons: blank placeholders (missing art).
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace AeonSake.Blazor.Icons.Lucide;

/// <summary>Base of the Lucide icons; each renders a blank placeholder.</summary>
public abstract class LucideIcon : SvgIcon
{
    [Parameter] public override double StrokeWidth { get; set; } = 2;

    /// <summary>
    /// The icon classes below add only stroke attributes and no content, so each renders an empty
    /// svg. In the Lucide icon set, each icon draws its own shape.
    /// </summary>
    protected override void AddAttributes(RenderTreeBuilder builder, ref int sequence)
    {
        builder.AddAttribute(sequence++, "stroke-width", StrokeWidth.ToString(CultureInfo.InvariantCulture));
        builder.AddAttribute(sequence++, "stroke-linecap", "round");
        builder.AddAttribute(sequence++, "stroke-linejoin", "round");
    }
}

public sealed class ArrowDown : LucideIcon;
public sealed class ArrowLeft : LucideIcon;
public sealed class ArrowRight : LucideIcon;
public sealed class ArrowUp : LucideIcon;
public sealed class Binary : LucideIcon;
public sealed class Blend : LucideIcon;
public sealed class CircleQuestionMark : LucideIcon;
public sealed class CloudSync : LucideIcon;
public sealed class Ellipsis : LucideIcon;
public sealed class Eye : LucideIcon;
public sealed class FileCog : LucideIcon;
public sealed class FileImage : LucideIcon;
public sealed class FileInput : LucideIcon;
public sealed class FileMusic : LucideIcon;
public sealed class FileOutput : LucideIcon;
public sealed class FileText : LucideIcon;
public sealed class FolderInput : LucideIcon;
public sealed class FolderOpen : LucideIcon;
public sealed class FolderOutput : LucideIcon;
public sealed class Info : LucideIcon;
public sealed class ListCollapse : LucideIcon;
public sealed class Minus : LucideIcon;
public sealed class Package : LucideIcon;
public sealed class Plus : LucideIcon;
public sealed class Save : LucideIcon;
public sealed class SaveAll : LucideIcon;
public sealed class Settings : LucideIcon;
public sealed class SquareArrowOutUpRight : LucideIcon;
public sealed class SquarePen : LucideIcon;
public sealed class Toolbox : LucideIcon;
public sealed class Trash2 : LucideIcon;
public sealed class Undo2 : LucideIcon;
public sealed class UnfoldHorizontal : LucideIcon;
public sealed class UnfoldVertical : LucideIcon;
public sealed class X : LucideIcon;
