using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Dialogs.Base;
using MsbtEditor.Core.Components.Icons;
using MsbtEditor.Core.Components.Inputs;

namespace MsbtEditor.App.Components.Dialogs;

public class AboutDialog : ComponentBase
{
    /// <summary>
    /// Valueless attribute put on every element, and written directly into the literal markup
    /// strings below; an element without it is not matched by the component's scoped style rules.
    /// </summary>
    private const string CssScope = "b-6kyla6gooq";

    /// <summary>
    /// Filled by dependency injection before the first render; the null! initializer only silences
    /// the nullability warning.
    /// </summary>
    [Inject]
    private IAppInfo AppInfo { get; set; } = null!;

    /// <summary>
    /// Each sequence number is fixed to its call site so the renderer can diff successive renders;
    /// reusing or reordering them across different elements breaks that diffing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DialogContainer>(0);
        builder.AddComponentParameter(1, "Size", DialogSize.Large);
        builder.AddComponentParameter(2, "Buttons", (DialogButtons?)DialogButtons.Ok);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(4, "div");
            content.AddAttribute(5, "class", "container");
            content.AddAttribute(6, CssScope);

            content.OpenElement(7, "div");
            content.AddAttribute(8, "class", "side");
            content.AddAttribute(9, CssScope);
            content.OpenComponent<AppIcon>(10);
            content.AddComponentParameter(11, "Class", "icon");
            content.AddComponentParameter(12, "Shadow", true);
            content.CloseComponent();
            content.AddMarkupContent(13, "\n            ");
            // Raw markup bypasses AddAttribute, so the scope attribute has to be spelled inside
            // the tag text itself.
            content.AddMarkupContent(14, "<h1 b-6kyla6gooq>MSBT Editor</h1>");
            content.CloseElement();
            content.AddMarkupContent(15, "\n        ");

            content.OpenElement(16, "div");
            content.AddAttribute(17, "class", "main");
            content.AddAttribute(18, CssScope);

            content.OpenElement(19, "div");
            content.AddAttribute(20, "class", "text");
            content.AddAttribute(21, CssScope);
            content.AddContent(22, AppInfo.Description);
            content.CloseElement();
            content.AddMarkupContent(23, "\n            ");

            content.OpenElement(24, "div");
            content.AddAttribute(25, "class", "box");
            content.AddAttribute(26, CssScope);
            content.AddMarkupContent(27, "<b b-6kyla6gooq>Version:</b> ");
            content.AddContent(28, AppInfo.Version.ToShortString());
            content.AddMarkupContent(29, "<br b-6kyla6gooq>\n                ");
            content.AddMarkupContent(30, "<b b-6kyla6gooq>Commit:</b> ");
            // A null or empty Hash shows "(none)", so ShortHash is only read when a hash exists.
            content.AddContent(31, string.IsNullOrEmpty(AppInfo.Version.Hash) ? "(none)" : AppInfo.Version.ShortHash);
            content.AddMarkupContent(32, "<br b-6kyla6gooq>\n                ");
            content.AddMarkupContent(33, "<b b-6kyla6gooq>Build Time:</b> ");
            // The "u" format gives the universal sortable pattern "yyyy-MM-dd HH:mm:ssZ".
            content.AddContent(34, AppInfo.BuildTime.ToString("u"));
            content.AddMarkupContent(35, "<br b-6kyla6gooq>\n                ");
            content.AddContent(36, AppInfo.Copyright);
            content.CloseElement();
            content.AddMarkupContent(37, "\n            ");

            content.OpenComponent<Button>(38);
            // Both buttons act as links through Href; the second targets a section anchor on the
            // same page as the first.
            content.AddComponentParameter(39, "Href", "https://git.example/sample-owner/msbt-editor");
            content.AddAttribute(40, "ChildContent", (RenderFragment)(label => label.AddContent(41, "Source Code")));
            content.CloseComponent();
            content.AddMarkupContent(42, "\n            ");

            content.OpenComponent<Button>(43);
            content.AddComponentParameter(44, "Href", "https://git.example/sample-owner/msbt-editor#credits-and-licenses");
            content.AddAttribute(45, "ChildContent", (RenderFragment)(label => label.AddContent(46, "Credits and Licenses")));
            content.CloseComponent();

            // Closes "main" and then "container", the reverse of the order they were opened.
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
