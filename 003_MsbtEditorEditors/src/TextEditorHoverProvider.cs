/*
 * Turns a Monaco hover request into a call on an ITextEditorHoverProvider. It finds the model by
 * URI, looks up its file in the shared model cache, reads the word under the cursor and asks the
 * provider for lines of text. Each line becomes its own markdown block, and the hover is anchored
 * to the word's columns.
 */
using BlazorMonaco;
using BlazorMonaco.Editor;
using BlazorMonaco.Languages;
using MsbtEditor.Core;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Range = BlazorMonaco.Range;

namespace MsbtEditor.Editors
{
    internal sealed class TextEditorHoverProvider : HoverProvider
    {
        private readonly 
            ITextEditorHoverProvider _provider;

        private readonly 
            IJsRuntimeProvider       _runtimeProvider;

        private readonly
            TextEditorModelCache     _modelCache;

        public TextEditorHoverProvider(
            ITextEditorHoverProvider provider,
            IJsRuntimeProvider       runtimeProvider,
            TextEditorModelCache     modelCache
        ) : base(null)
        {
            _provider        = provider;
            _runtimeProvider = runtimeProvider;
            _modelCache      = modelCache;
            ProvideMethod    = CreateText;
        }

        private async Task<Hover> CreateText(
            string         modelUri, 
            Position       position,
            HoverContext   context
        )
        {
            TextEditorHoverContext? hoverContext;
            IEnumerable<string>     lines;

            var model = await BlazorMonaco.Editor.Global.GetModel(_runtimeProvider.Runtime, modelUri);
            // A model missing from the cache gets an empty hover.
            if (!_modelCache.TryGet(model.Id, out _, out var file)) return new Hover();
            var wordInfo = await model.GetWordAtPosition(position);

            hoverContext = new TextEditorHoverContext(model, position, file, wordInfo?.Word ?? string.Empty);
            lines = await _provider.ProvideText(hoverContext);

            // Theme icons are off, so $(name) in the text is shown as written, not as an icon.
            var content = lines.Select(content => new MarkdownString
            {
                Value = content,
                SupportThemeIcons = false
            }).ToArray();

            // A word spanning columns 5 to 9 gives a range of 5 to 9 on the cursor's line; with no
            // word, the range collapses to the cursor column.
            return new Hover
            {
                Contents = content,
                Range = new Range(
                    position.LineNumber, 
                    wordInfo?.StartColumn ?? position.Column, 
                    position.LineNumber, 
                    wordInfo?.EndColumn ?? position.Column)
            };
        }
    }
}
