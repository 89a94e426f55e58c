/*
 * Supplies autocompletion items for the text form of MSBT files, built from the attribute and tag
 * definitions in the game config that matches the file's path. ProvideItems turns a config into a
 * CompletionData set of snippet items the first time that config is seen, and caches it.
 * OnConfigChanged empties that cache; it is subscribed in the constructor and removed in Dispose.
 * Each request then picks one prepared list by its trigger text, after checking the text before
 * and after the cursor with the generated regexes. GetAttributeSuggestions scans neighbouring
 * lines so that attributes already written are left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AeonSake.NintendoTools.FileFormats.Msbt;
using MsbtEditor.Core;
using MsbtEditor.Editors;
using ValueType = AeonSake.NintendoTools.FileFormats.Msbp.ValueType;

namespace MsbtEditor.Providers
{
    internal sealed partial class MsbtTextEditorCompletionItemProvider : ITextEditorCompletionItemProvider, IDisposable
    {
        /// <summary>
        /// Config source for the editor; its ConfigChanged event is what clears _tagCache.
        /// </summary>
        private readonly IGameConfigProvider<MsbtConfig> _configProvider;
        /// <summary>
        /// Prepared completion lists for each matched config, filled lazily in ProvideItems and
        /// emptied whole on any config change.
        /// </summary>
        private readonly Dictionary<MsbtConfig, CompletionData> _tagCache = [];

        /// <summary>
        /// Texts after which the editor asks for completion. ProvideItems switches on exactly these
        /// strings, and the one-character forms recheck the line to see whether the longer form was
        /// meant.
        /// </summary>
        public IEnumerable<string> TriggerCharacters { get; } =
        [
            // "{{[tag]}}"
            "{{", "{", "{{/", "/",
            // "attribute: value"
            ":", ": ",
            // " [argument]="[value]""
            "  ", " ",
            // "[argument]="[value]""
            "=\"", "\""
        ];

        /// <summary>
        /// Subscribes to config changes, so an instance must be disposed to detach its handler from
        /// the provider.
        /// </summary>
        public MsbtTextEditorCompletionItemProvider(IGameConfigProvider<MsbtConfig> configProvider)
        {
            _configProvider = configProvider;
            _configProvider.ConfigChanged += OnConfigChanged;
        }

        /// <summary>
        /// Returns nothing for non-MSBT files. Otherwise it builds or reuses the cached lists for
        /// the file's config and returns the list chosen by the trigger, or an empty sequence when
        /// the surrounding text does not fit.
        /// </summary>
        public async Task<IEnumerable<TextEditorCompletionItem>> ProvideItems(TextEditorCompletionContext context)
        {
            if (context.File is not MsbtFileData) return [];
            var config = _configProvider.CurrentValue.FindMatch(context.File.GetFilePath());
            // Built only on the first request for this config; later requests reuse it until
            // OnConfigChanged clears the cache.
            if (!_tagCache.TryGetValue(config, out var data))
            {
                data = new CompletionData();
                foreach (var attr in config.AttributeInfos)
                {
                    // Attribute snippets have two placeholders, name then default value; e.g. a
                    // UInt16 attribute 'size' inserts "${1:size}: ${2:0}".
                    data.Attributes.Add(new()
                    {
                        Label = attr.Name,
                        Documentation = config.AttributeDescriptions[attr.Name],
                        InsertText = $"${{1:{attr.Name}}}: ${{2:{GetDefaultValue(attr)}}}",
                        Type = TextEditorCompletionItemType.Property
                    });

                    // Only enum attributes get value lists, keyed case-insensitively by attribute
                    // name.
                    if (attr.Type != ValueType.Enum) continue;
                    foreach (var value in attr.EnumValues)
                    {
                        // Each value is stored twice: this plain form for after ': ', and the next
                        // one with a leading space for when only ':' was typed.
                        data.AttributeValues.Add(attr.Name, new TextEditorCompletionItem()
                        {
                            Label = value,
                            Documentation = string.Empty,
                            InsertText = value,
                            Type = TextEditorCompletionItemType.EnumMember
                        });
                        data.SpacedAttributeValues.Add(attr.Name, new TextEditorCompletionItem()
                        {
                            Label = value,
                            Documentation = string.Empty,
                            InsertText = ' ' + value,
                            Type = TextEditorCompletionItemType.EnumMember
                        });
                    }
                }

                foreach (var tag in config.TagInfos)
                {
                    // Builds the opening-tag snippet from the name, an optional type placeholder
                    // and one placeholder per argument; i numbers the placeholders in order from
                    // 1.
                    var sb = new StringBuilder(tag.Name);
                    int i = 0; // placefolder id
                    // Named types take priority over raw type IDs. The first entry is the snippet
                    // default, and every entry becomes a type suggestion for this tag.
                    if (tag.TypeMap.Count > 0)
                    {
                        sb.Append(":${").Append(++i).Append(':').Append(tag.TypeMap.First().NameOrValue).Append('}');
                        foreach (var type in tag.TypeMap)
                        {
                            data.TagTypes.Add(tag.Name, new TextEditorCompletionItem()
                            {
                                Label = type.NameOrValue,
                                Documentation = type.Description,
                                InsertText = type.NameOrValue,
                                Type = TextEditorCompletionItemType.Reference
                            });
                        }
                    }
                    else if (tag.TypeIds.Count > 0)
                    {
                        sb.Append(":${").Append(++i).Append(':').Append(tag.TypeIds[0]).Append('}');
                        foreach (var type in tag.TypeIds)
                        {
                            data.TagTypes.Add(tag.Name, new TextEditorCompletionItem()
                            {
                                Label = type.ToString(),
                                Documentation = string.Empty,
                                InsertText = type.ToString(),
                                Type = TextEditorCompletionItemType.Reference
                            });
                        }
                    }

                    // The closing-tag snippet is captured here, before any arguments are appended.
                    // E.g. tag 'x' with first type 't' and a u16 argument 'n' gives 'x:${1:t}'
                    // here and 'x:${1:t} n="${2:0}"' for the opening tag.
                    var close = sb.ToString();
                    if (tag.Arguments.Count > 0)
                    {
                        foreach (var argument in tag.Arguments)
                        {
                            // Padding arguments get no placeholder and no suggestion, and they use
                            // up no placeholder number.
                            if (argument.IsPadding) continue;
                            sb.Append(" ").Append(argument.Name).Append("=\"${").Append(++i).Append(':');
                            AddDefaultValue(sb, argument).Append("}\"");

                            // Standalone argument snippet for the ' ' trigger, numbered from 1
                            // because it is inserted on its own.
                            var args = new StringBuilder(argument.Name);
                            args.Append("=\"${1:");
                            AddDefaultValue(args, argument).Append("}\"");

                            data.Arguments.Add(tag.Name, new TextEditorCompletionItem()
                            {
                                Label = argument.Name,
                                Documentation = argument.Description,
                                InsertText = args.ToString(),
                                Type = TextEditorCompletionItemType.Property
                            });
                            if (argument.ValueMap.Count > 0)
                            {
                                // Value lists are keyed by tag name and argument name joined with
                                // '//'. The '"' trigger rebuilds the same key from the
                                // TagArgValueRegex groups.
                                var key = tag.Name + "//" + argument.Name;
                                foreach (var value in argument.ValueMap)
                                {
                                    data.ArgumentValues.Add(key, new TextEditorCompletionItem()
                                    {
                                        Label = value.NameOrValue,
                                        Documentation = value.Description,
                                        InsertText = value.NameOrValue,
                                        Type = TextEditorCompletionItemType.EnumMember
                                    });
                                }
                            }
                        }
                    }

                    data.Tags.Add(new()
                    {
                        Label = tag.Name,
                        Documentation = tag.Description,
                        InsertText = sb.ToString(),
                        Type = TextEditorCompletionItemType.Keyword
                    });
                    data.ClosingTags.Add(new()
                    {
                        Label = tag.Name,
                        Documentation = tag.Description,
                        InsertText = close,
                        Type = TextEditorCompletionItemType.Keyword
                    });
                }

                _tagCache.Add(config, data);
            }

            // The text left and right of the cursor on the current line drives every case below.
            var lineBefore = await context.GetLineBeforePosition();
            var lineAfter = await context.GetLineAfterPosition();

            // When no case applies or a check fails, the result stays an empty sequence rather
            // than null.
            var result = Array.Empty<TextEditorCompletionItem>().AsEnumerable<TextEditorCompletionItem>();
            switch (context.TriggerCharacter)
            {
                case "  ":
                    // Attribute names are offered only when the text before the cursor is three
                    // characters starting with the two-space attribute indent.
                    if (lineBefore.Length != 3 || !lineBefore.StartsWith("  ")) break;
                    result = await GetAttributeSuggestions(context, config, data);
                    break;
                case ": ":
                    // Values are offered only at the end of the line, for the attribute that
                    // AttributeValueRegex names. A non-enum or unknown attribute gets the list
                    // dictionary's default.
                    if (lineAfter != string.Empty) break;
                    var attr = AttributeValueRegex().Match(lineBefore);
                    if (!attr.Success) break;
                    result = data.AttributeValues.GetValuesOrDefault(attr.Groups[1].Value);
                    break;
                case "{{":
                    result = data.Tags;
                    break;
                case "{{/":
                    result = data.ClosingTags;
                    break;
                case "{":
                    // Single '{' and '/' triggers count only when they complete '{{' or '{{/'.
                    if (!lineBefore.EndsWith("{{")) break;
                    result = data.Tags;
                    break;
                case "/":
                    if (!lineBefore.EndsWith("{{/")) break;
                    result = data.ClosingTags;
                    break;
                case ":":
                    // A ':' with nothing after it ends an attribute name, so the values carry a
                    // leading space. With text after it, the colon is taken as the tag/type
                    // separator and the tag's types are offered.
                    if (lineAfter == string.Empty)
                    {
                        var attribute = AttributeValueRegex().Match(lineBefore);
                        if (!attribute.Success) break;
                        result = data.SpacedAttributeValues.GetValuesOrDefault(attribute.Groups[1].Value);
                    }
                    else
                    {
                        var type = TagTypeRegex().Match(lineBefore);
                        if (!type.Success) break;
                        result = data.TagTypes.GetValuesOrDefault(type.Groups[1].Value);
                    }

                    break;
                case " ":
                    if (lineBefore == "  ")
                    {
                        result = await GetAttributeSuggestions(context, config, data);
                        break;
                    }

                    // Argument names are offered only between arguments or before the closing
                    // '}}', and only when the text on both sides parses as parts of one tag.
                    if (!lineAfter.StartsWith(' ') && !lineAfter.StartsWith("}}")) break;
                    var tagBefore = TagArgBeforeRegex().Match(lineBefore);
                    var tagAfter = TagArgAfterRegex().Match(lineAfter);
                    if (tagBefore.Success && data.Arguments.TryGetValues(tagBefore.Groups[1].Value, out IReadOnlyList<TextEditorCompletionItem>? args) &&
                        tagAfter.Success)
                    {
                        // Names already written on either side are removed case-insensitively.
                        // E.g. in '{{x a="1" |}}', for a tag with arguments a and b, only b is
                        // offered.
                        var foundArgs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        foreach (Match arg in TagArgNameRegex().Matches(tagBefore.Groups[0].Value + tagAfter.Groups[0].Value))
                        {
                            foundArgs.Add(arg.Groups[1].Value);
                        }

                        result = args.Where(arg => !foundArgs.Contains(arg.Label));
                    }

                    break;
                case "=\"":
                case "\"":
                    // Needs the closing quote right after the cursor; the tag and argument names
                    // captured here form the '//' key of the value list.
                    if (lineAfter.StartsWith('"'))
                    {
                        var tag = TagArgValueRegex().Match(lineBefore);
                        if (tag.Success)
                        {
                            result = data.ArgumentValues.GetValuesOrDefault(tag.Groups[1].Value + "//" + tag.Groups[2].Value);
                        }
                    }
                    break;
            }

            return result;
        }

        private void OnConfigChanged(object? sender, EventArgs args)
        {
            // Every config change drops all prepared lists; they are rebuilt lazily on the next
            // request.
            _tagCache.Clear();
        }

        private static async Task<IEnumerable<TextEditorCompletionItem>> GetAttributeSuggestions(TextEditorCompletionContext context, MsbtConfig config,
            CompletionData data)
        {
            var foundAttributes = new List<string>(config.Attributes.Count);
            var beforeLineNumber = context.LineNumber - 1;
            while (beforeLineNumber > 0)
            {
                var content = await context.GetLineContent(beforeLineNumber);
                if (content.StartsWith("attribute:", StringComparison.OrdinalIgnoreCase)) break;
                var match = AttributeValueRegex().Match(content);
                if (match.Success)
                {
                    foundAttributes.Add(match.Groups[1].Value);
                }
                else return [];

                if (context.LineNumber - beforeLineNumber > 50) return [];
                beforeLineNumber--;
            }

            var afterLineNumber = context.LineNumber + 1;
            var lineCount = await context.GetLineCount();
            while (afterLineNumber <= lineCount)
            {
                var content = await context.GetLineContent(afterLineNumber);
                var match = AttributeValueRegex().Match(content);
                if (!match.Success) break;
                foundAttributes.Add(match.Groups[1].Value);

                if (afterLineNumber - context.LineNumber > 50) return [];
                afterLineNumber++;
            }

            // This filter compares labels case-sensitively, unlike the argument filter in
            // ProvideItems.
            return data.Attributes.Where(attr => !foundAttributes.Contains(attr.Label));
        }

        /// <summary>
        /// Default for an attribute snippet's value placeholder. Bool uses "0" like the integers,
        /// Enum uses the first declared value, and other types get an empty string.
        /// </summary>
        private static string GetDefaultValue(MsbtAttributeInfo attribute)
        {
            return attribute.Type switch
            {
                ValueType.Byte => "0",
                ValueType.UInt16 => "0",
                ValueType.UInt32 => "0",
                ValueType.Int16 => "0",
                ValueType.Int32 => "0",
                ValueType.Float => "0.0",
                ValueType.String => "\"\"",
                ValueType.Bool => "0",
                ValueType.Enum => attribute.EnumValues[0],
                _ => string.Empty
            };
        }

        /// <summary>
        /// Appends an argument's default to sb and returns sb for chaining. The default is the
        /// first mapped value if there is one, else a literal chosen by data type name. Array
        /// arguments repeat it, e.g. a u8 with ArrayLength 3 appends "[0,0,0]".
        /// </summary>
        private static StringBuilder AddDefaultValue(StringBuilder sb, MsbtArgumentInfo argumentInfo)
        {
            var value = argumentInfo.ValueMap.Count > 0
                ? argumentInfo.ValueMap.First().NameOrValue
                : argumentInfo.DataType.Name switch
                {
                    "bool" => "false",
                    "u8" or "s8" or "u16" or "u32" or "u64" or "s16" or "s32" or "s64" => "0",
                    "f32" or "f64" => "0.0",
                    "hex" => "0x00",
                    "bin" => "0b00000000",
                    _ => string.Empty
                };

            if (argumentInfo.ArrayLength > 0)
            {
                sb.Append('[');
                for (var i = 0; i < argumentInfo.ArrayLength; i++)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append(value);
                }

                sb.Append(']');
            }
            else
            {
                sb.Append(value);
            }

            return sb;
        }

        public void Dispose()
        {
            // Detaches from config changes; the cache is left as it is.
            _configProvider.ConfigChanged -= OnConfigChanged;
        }

        /// <summary>
        /// Matches an attribute line: a two-space indent, then the name (group 1) up to the first
        /// colon. Unlike the other patterns, it is public.
        /// </summary>
        [GeneratedRegex(@"^  ([^:]+)\s*:")]
        public static partial Regex AttributeValueRegex();

        /// <summary>
        /// Matches '{{name:' or '{{/name:' at the end of the text, allowing one typed type
        /// character; group 1 is the tag name.
        /// </summary>
        [GeneratedRegex(@"\{\{(?:\s*/)?\s*([A-Za-z0-9_\-.]+):[A-Za-z0-9_\-.]?$")]
        private static partial Regex TagTypeRegex();

        /// <summary>
        /// Matches an open tag at the end of the text whose type and arguments so far are complete,
        /// followed by whitespace and at most one typed character; group 1 is the tag name.
        /// </summary>
        [GeneratedRegex(@"\{\{\s*([A-Za-z0-9_\-.]+)(?::[A-Za-z0-9_\-.]+)?(?:\s+[A-Za-z0-9_\-.]+=""[^""]*"")*\s+[A-Za-z0-9_\-.]?$")]
        private static partial Regex TagArgBeforeRegex();

        /// <summary>
        /// Matches the rest of the tag after the cursor: complete arguments, then '}}'.
        /// </summary>
        [GeneratedRegex(@"^(?:\s+[A-Za-z0-9_\-.]+=""[^""]*"")*\s*\}\}")]
        private static partial Regex TagArgAfterRegex();

        /// <summary>
        /// Captures each argument name that has a quoted value (group 1); used to find names
        /// already present.
        /// </summary>
        [GeneratedRegex(@"\s+([A-Za-z0-9_\-.]+)=(?:""[^""]*"")")]
        private static partial Regex TagArgNameRegex();

        /// <summary>
        /// Like TagArgBeforeRegex, but ends at an argument's opening quote with at most one value
        /// character; group 1 is the tag name and group 2 the argument name.
        /// </summary>
        [GeneratedRegex(@"\{\{\s*([A-Za-z0-9_\-.]+)(?::[A-Za-z0-9_\-.]+)?(?:\s+[A-Za-z0-9_\-.]+=""[^""]*"")*\s+([A-Za-z0-9_\-.]+)=""[^""]?$")]
        private static partial Regex TagArgValueRegex();

        /// <summary>
        /// Prepared items for one config. The list dictionaries hold several items per key, with
        /// case-insensitive keys: the attribute name for values, the tag name for types and
        /// arguments, and 'tag//argument' for argument values.
        /// </summary>
        private class CompletionData
        {
            public List<TextEditorCompletionItem> Attributes { get; } = [];
            public ListDictionary<string, TextEditorCompletionItem> AttributeValues { get; } = new(StringComparer.OrdinalIgnoreCase);
            public ListDictionary<string, TextEditorCompletionItem> SpacedAttributeValues { get; } = new(StringComparer.OrdinalIgnoreCase);
            
            public List<TextEditorCompletionItem> Tags { get; } = [];
            public List<TextEditorCompletionItem> ClosingTags { get; } = [];
            public ListDictionary<string, TextEditorCompletionItem> TagTypes { get; } = new(StringComparer.OrdinalIgnoreCase);
            public ListDictionary<string, TextEditorCompletionItem> Arguments { get; } = new(StringComparer.OrdinalIgnoreCase);
            public ListDictionary<string, TextEditorCompletionItem> ArgumentValues { get; } = new(StringComparer.OrdinalIgnoreCase);
        }
    }
}
