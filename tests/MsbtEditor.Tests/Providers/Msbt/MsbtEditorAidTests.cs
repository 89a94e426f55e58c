/*
 * These tests check the MSBT editing aids against the test game config: tag and argument
 * completion, hover descriptions, and the tag glossary panel. Context builds a completion or hover
 * context over one line of text with the cursor at the split point. LineJsRuntime answers the
 * model's range reads from that line, so the providers see the text around the cursor without a
 * browser.
 */
using System.Reflection;
using BlazorMonaco;
using BlazorMonaco.Editor;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using MsbtEditor.Core;
using MsbtEditor.Editors;
using MsbtEditor.Providers;
using MsbtEditor.Providers.Components.Panels;

namespace MsbtEditor.Tests.Providers.Msbt;

public class MsbtEditorAidTests : BunitContext
{
    [Fact]
    public async Task Completion_AfterBracesOffersTags_AfterTagSpaceOffersItsArguments()
    {
        // The completion provider gets its tag definitions from the fixed test config.
        var provider = new MsbtTextEditorCompletionItemProvider(new FixedConfigProvider<MsbtConfig>(MsbtTestFiles.Config()));
        var file = MsbtTestFiles.Open(MsbtTestFiles.Sample());

        var tags = await provider.ProvideItems(Context<TextEditorCompletionContext>("Hi {{", "}}", file, "{{", "", "Hi {{"));
        var arguments = await provider.ProvideItems(Context<TextEditorCompletionContext>("Hi {{icon:5 on=\"true\" ", "}}", file, " ", "", "Hi {{icon:5 on=\"true\" "));

        // Tags are offered in config order.
        Assert.Equal(["color", "size", "icon"], tags.Select(t => t.Label));
        // The size tag's insert text is a snippet with numbered placeholders that show its first
        // type value and a default argument.
        Assert.Equal("size:${1:big} percent=\"${2:0}\"", tags.ElementAt(1).InsertText);
        // The text editor hides Text items (Suggest.ShowWords = false), so tags must be of another kind.
        Assert.DoesNotContain(tags, t => t.Type == TextEditorCompletionItemType.Text);
        // After a tag name and a space, that tag's arguments are offered, including ones already
        // typed on the line.
        Assert.Equal(["pos", "label", "scale", "mask"], arguments.Select(a => a.Label));
    }

    [Theory]
    [InlineData("Hi {{co", "lor name=\"red\"}}", "color", "Text color")]
    [InlineData("{{size:bi", "g percent=\"1\"}}", "big", "Large text")]
    [InlineData("{{color na", "me=\"red\"}}", "name", "Color name")]
    [InlineData("{{color name=\"bl", "ue\"}}", "blue", "Cool color")]
    public async Task Hover_OnTagTypeOrArgument_ShowsDescription(string before, string after, string word, string description)
    {
        var provider = new MsbtTextEditorHoverProvider(new FixedConfigProvider<MsbtConfig>(MsbtTestFiles.Config()));

        // The hover provider finds the word under the cursor from the line and returns the
        // description configured for it.
        var text = await provider.ProvideText(Context<TextEditorHoverContext>(before, after, MsbtTestFiles.Open(MsbtTestFiles.Sample()), word));

        Assert.Equal([description], text);
    }

    [Fact]
    public void Glossary_ListsConfigTagsWithTypesAndArguments()
    {
        Services.AddSingleton<IGameConfigProvider<MsbtConfig>>(new FixedConfigProvider<MsbtConfig>(MsbtTestFiles.Config()));
        Services.AddSingleton(Fake<IEditorService>.Create());

        var cut = Render<TagGlossaryPanel>();

        // A tag with type values is listed with them joined by "|" after a colon.
        Assert.Equal(["color", "size:big|small", "icon:5|6"], cut.FindAll(".glossary-name").Select(e => e.TextContent));
        Assert.Contains("pos (s16[2])", cut.Markup);
        Assert.Contains("Button icon", cut.Markup);
    }

    /// <summary>
    /// A completion or hover context on one line of text, split at the cursor.
    /// </summary>
    private static T Context<T>(string before, string after, params object[] arguments)
    {
        var model = new TextModel { JsRuntime = new LineJsRuntime(before + after) };
        // Monaco columns start at 1, so the cursor sits after the last character of before; for
        // "Hi {{co" (7 characters) that is column 8.
        object[] all = [model, new Position { LineNumber = 1, Column = before.Length + 1 }, .. arguments];
        // The context constructors are not public, so they are invoked by reflection, and the
        // extra arguments must follow the constructor's parameter order.
        return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null, all, null)!;
    }

    /// <summary>
    /// Answers the editor's range reads from one line of text.
    /// </summary>
    private sealed class LineJsRuntime(string line) : IJSRuntime
    {
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args)
        {
            // Each call is expected to carry exactly one Range argument.
            var range = args!.OfType<BlazorMonaco.Range>().Single();
            // The end column is exclusive and clamped to one past the line end; for example,
            // StartColumn 1 and EndColumn 8 return line[0..7].
            return ValueTask.FromResult((TValue)(object)line[(range.StartColumn - 1)..(Math.Min(range.EndColumn, line.Length + 1) - 1)]);
        }

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
            => InvokeAsync<TValue>(identifier, args);
    }
}
