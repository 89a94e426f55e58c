/*
 * Turns a Monaco completion request into a call on an ITextEditorCompletionItemProvider and turns
 * its answer back into Monaco items. For each request it finds the model by URI and looks up its
 * file in the shared model cache. It then reads the line text before the cursor and the word being
 * typed, settles which trigger character applies and passes these to the provider in a
 * TextEditorCompletionContext. Uncached models, and requests with no trigger character, get an
 * empty list.
 */
using BlazorMonaco;
using BlazorMonaco.Editor;
using BlazorMonaco.Languages;
using MsbtEditor.Core;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Threading.Tasks;
using CompletionItem = BlazorMonaco.Languages.CompletionItem;
using Range = BlazorMonaco.Range;

namespace MsbtEditor.Editors
{
    internal sealed class TextEditorCompletionItemProvider : CompletionItemProvider
    {
        private readonly 
            ITextEditorCompletionItemProvider _provider;

        private readonly 
            IJsRuntimeProvider                _runtimeProvider;

        private readonly
            TextEditorModelCache              _modelCache;

        /// <summary>
        /// The provider's trigger characters are copied into a list once, here, and given to the
        /// Monaco base provider. Requests then go to CreateCompletionItems, which reads the three
        /// fields set below.
        /// </summary>
        public TextEditorCompletionItemProvider(ITextEditorCompletionItemProvider provider,
                                                IJsRuntimeProvider            runtimeProvider,
                                                TextEditorModelCache          modelCache) :
                                                base(
                                                        provider.TriggerCharacters.ToList(), 
                                                        null, 
                                                        null
                                                    )
        {
            _provider        = provider;
            _runtimeProvider = runtimeProvider;
            _modelCache      = modelCache;
            ProvideMethod    = CreateCompletionItems;
        }

        private async Task<CompletionList> CreateCompletionItems(
            string             modelUri, 
            Position           position, 
            CompletionContext  context
        )
        {
            // Incomplete is false, so Monaco treats the list as complete for this word and filters
            // it itself as typing goes on.
            CompletionList result = new()
            {
                Incomplete  = false,
                Suggestions = []
            };

            var model = await BlazorMonaco.Editor.Global.GetModel(_runtimeProvider.Runtime, modelUri);
            // Only models recorded in the shared model cache get suggestions, and
            // TextEditorFactory fills that cache when it creates a model; the file found there
            // goes into the context.
            if (!_modelCache.TryGet(model.Id, out _, out var file)) return result;
            // Reads from column 1 up to the cursor: on the line 'foo.b' with the cursor at column
            // 6, this gives 'foo.b'.
            var lineBefore = await model.GetValueInRange(
                new Range(position.LineNumber, 1, position.LineNumber, position.Column),
                EndOfLinePreference.TextDefined
            );

            var wordInfo = await model.GetWordUntilPosition(position);

            // The range spans the word typed so far and ends at the cursor, so an accepted item
            // replaces that word. With no word, the range is empty at the cursor.
            var range = new Range(
                position.LineNumber,
                wordInfo?.StartColumn ?? position.Column,
                position.LineNumber,
                wordInfo?.EndColumn ?? position.Column
            );

            var triggerChar = context.TriggerCharacter;
            // On a manual invocation, a trigger character is looked for at the end of the text
            // before the cursor.
            if (context.TriggerKind == CompletionTriggerKind.Invoke)
            {
                // With 'foo.b' before the cursor, 'foo.' is checked, so '.' becomes the trigger;
                // an empty line stays empty.
                var textToCheck = lineBefore.Length > 0 ? lineBefore[..^1] : lineBefore; // Check before the invoke.

                // The first trigger character in the provider's order that matches is the one
                // used.
                foreach (var chr in _provider.TriggerCharacters)
                {
                    if (!textToCheck.EndsWith(chr)) continue;
                    triggerChar = chr;
                    break;
                }
            }

            // Any request still without a trigger character returns the empty list, and the
            // provider is not asked.
            if (triggerChar is null)
                return result;

            // The word and line that were already read are handed over, so the context returns
            // them without another call into the model.
            var textContext = new TextEditorCompletionContext(model, position, file, triggerChar, 
                                                              wordInfo?.Word ?? string.Empty, lineBefore);

            var items = await _provider.ProvideItems(textContext);
            // Items are inserted as snippets, so snippet syntax such as $ in InsertText is read as
            // placeholders, not as literal text.
            foreach (var item in items)
                result.Suggestions.Add(
                    new CompletionItem
                    {
                        LabelAsString   = item.Label,
                        Detail          = item.Detail,
                        DocumentationAsString = item.Documentation,
                        Kind            = GetKind(item.Type),
                        InsertText      = item.InsertText,
                        InsertTextRules = CompletionItemInsertTextRule.InsertAsSnippet, // Allow tabstops.
                        RangeAsObject   = range
                    }
            );
            return result;
        }

        /// <summary>
        /// Maps each item type to the Monaco kind of the same name; any unlisted value falls back
        /// to Property, which is also the item's default type.
        /// </summary>
        private static CompletionItemKind GetKind(TextEditorCompletionItemType type)
        {
            return type switch
            {
                TextEditorCompletionItemType.Module        => CompletionItemKind.Module,
                TextEditorCompletionItemType.Class         => CompletionItemKind.Class,
                TextEditorCompletionItemType.Struct        => CompletionItemKind.Struct,
                TextEditorCompletionItemType.Interface     => CompletionItemKind.Interface,
                TextEditorCompletionItemType.TypeParameter => CompletionItemKind.TypeParameter,
                TextEditorCompletionItemType.Field         => CompletionItemKind.Field,
                TextEditorCompletionItemType.Property      => CompletionItemKind.Property,
                TextEditorCompletionItemType.Event         => CompletionItemKind.Event,
                TextEditorCompletionItemType.Method        => CompletionItemKind.Method,
                TextEditorCompletionItemType.Reference     => CompletionItemKind.Reference,
                TextEditorCompletionItemType.Operator      => CompletionItemKind.Operator,
                TextEditorCompletionItemType.Constant      => CompletionItemKind.Constant,
                TextEditorCompletionItemType.Variable      => CompletionItemKind.Variable,
                TextEditorCompletionItemType.Value         => CompletionItemKind.Value,
                TextEditorCompletionItemType.Text          => CompletionItemKind.Text,
                TextEditorCompletionItemType.Keyword       => CompletionItemKind.Keyword,
                TextEditorCompletionItemType.Issue         => CompletionItemKind.Issue,
                TextEditorCompletionItemType.File          => CompletionItemKind.File,
                TextEditorCompletionItemType.Folder        => CompletionItemKind.Folder,
                TextEditorCompletionItemType.EnumMember    => CompletionItemKind.EnumMember,
                _                                          => CompletionItemKind.Property
            };
        }
    }
}
