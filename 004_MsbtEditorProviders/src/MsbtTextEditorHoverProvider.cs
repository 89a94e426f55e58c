/*
 * Supplies hover text for the text form of MSBT files, using the tag definitions in the game
 * config that matches the file's path. ProvideText reads the word under the cursor and the text on
 * both sides of it. It then tries, in order, whether the word is a tag name, a tag type, an
 * argument name or an argument value, each recognised by a generated regex. It returns the
 * matching description as a one-item sequence, or nothing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Providers
{
    internal sealed partial class MsbtTextEditorHoverProvider : ITextEditorHoverProvider
    {
        private IGameConfigProvider<MsbtConfig> _configProvider;

        public MsbtTextEditorHoverProvider(IGameConfigProvider<MsbtConfig> configProvider)
        {
            _configProvider = configProvider;
        }

        public async Task<IEnumerable<string>> ProvideText(TextEditorHoverContext context)
        {
            var word = await context.GetWordAtPosition();
            // An empty word or a non-MSBT file gives no hover.
            if (context.File is not MsbtFileData || string.IsNullOrEmpty(word)) return [];
            var config = _configProvider.CurrentValue.FindMatch(context.File.GetFilePath());
            var result = Array.Empty<string>();
            var currentLine = await context.GetLineBeforePosition();
            var nextLine = await context.GetLineAfterPosition();
            var tagBefore = TagBeforeRegex().Match(currentLine);
            var tagAfter = TagAfterRegex().Match(nextLine);
            // The word is a tag name. When a type follows, the key becomes the name plus ':type',
            // e.g. hovering 'x' in '{{x:t}}' looks up 'x:t'.
            if (tagBefore.Success && tagAfter.Success)
            {
                var key = word;
                if (tagAfter.Groups[1].Success)
                {
                    key += tagAfter.Groups[1].Value;
                }

                if (config.TagMap.TryGet(key, out var tag))
                {
                    result = [tag.Description];
                }
            }
            else
            {
                // The word follows 'name:', so it is a type. The tag is looked up as 'name:type',
                // and the type's own description is preferred over the tag's when it is not empty.
                var typeSeparator = TagTypeRegex().Match(currentLine);
                if (typeSeparator.Success)
                {
                    var key = typeSeparator.Groups[1].Value + ":" + word;
                    if (config.TagMap.TryGet(key, out var tag))
                    {
                        if (tag.TypeMap.TryGetValue(word, out var typeValue) && !string.IsNullOrEmpty(typeValue.Description))
                        {
                            result = [typeValue.Description];
                        }
                        else
                        {
                            result = [tag.Description];
                        }
                    }
                }
                else
                {
                    // The word is an argument name inside a tag. Group 1 holds the tag name with
                    // any type, which is the TagMap key, and the first argument matching
                    // case-insensitively supplies the description.
                    var tagMatch = TagArgRegex().Match(currentLine);
                    if (tagMatch.Success)
                    {
                        if (config.TagMap.TryGet(tagMatch.Groups[1].Value, out var tag))
                        {
                            foreach (var arg in tag.Arguments)
                            {
                                if (arg.Name.Equals(word, StringComparison.OrdinalIgnoreCase))
                                {
                                    result = [arg.Description];
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The word is inside an argument's quoted value. Its description comes
                        // from that argument's value map, and nothing is shown when the value is
                        // unknown or undocumented.
                        var tag = TagArgValueRegex().Match(currentLine);
                        if (tag.Success && config.TagMap.TryGet(tag.Groups[1].Value, out var tagInfo))
                        {
                            foreach (var arg in tagInfo.Arguments)
                            {
                                if (!arg.Name.Equals(tag.Groups[2].Value, StringComparison.OrdinalIgnoreCase)) continue;
                                if (!arg.ValueMap.TryGetValue(word, out var argValue) || string.IsNullOrEmpty(argValue.Description)) break;
                                result = [argValue.Description];
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The text before the word ends inside an opening or closing tag name.
        /// </summary>
        [GeneratedRegex(@"\{\{(?:\s*/)?\s*[A-Za-z0-9_\-.]+$")]
        private static partial Regex TagBeforeRegex();

        /// <summary>
        /// The text after the word finishes the tag name, with an optional ':type' (group 1), then
        /// complete arguments, then '}}'.
        /// </summary>
        [GeneratedRegex(@"^[A-Za-z0-9_\-.]+(:[A-Za-z0-9_\-.]+)?(?:\s+[A-Za-z0-9_\-.]+=""[^""]*"")*\s*\}\}")]
        private static partial Regex TagAfterRegex();

        /// <summary>
        /// Requires at least one type character after the colon, unlike the completion provider's
        /// pattern.
        /// </summary>
        [GeneratedRegex(@"\{\{(?:\s*/)?\s*([A-Za-z0-9_\-.]+):[A-Za-z0-9_\-.]+$")]
        private static partial Regex TagTypeRegex();

        [GeneratedRegex(@"\{\{(?:\s*/)?\s*([A-Za-z0-9_\-.]+(?::[A-Za-z0-9_\-.]+)?)(?:\s+[A-Za-z0-9_\-.]+=""[^""]*"")*\s+[A-Za-z0-9_\-.]+$")]
        private static partial Regex TagArgRegex();

        /// <summary>
        /// Group 1 is the tag name with any type, and group 2 is the argument whose unfinished
        /// quoted value holds the cursor.
        /// </summary>
        [GeneratedRegex(@"\{\{(?:\s*/)?\s*([A-Za-z0-9_\-.]+(?::[A-Za-z0-9_\-.]+)?)(?:\s+[A-Za-z0-9_\-.]+=""[^""]*"")*\s+([A-Za-z0-9_\-.]+)=""[^""]*$")]
        private static partial Regex TagArgValueRegex();
    }
}
