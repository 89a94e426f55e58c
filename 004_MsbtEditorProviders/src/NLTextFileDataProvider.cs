/*
 * Registers the Neverland Text format with the icon and text editor services, and converts between
 * an NLTextFileData's string array and an editable plain-text view. The provider's constructor
 * sets up highlighting for separator lines and {{...}} placeholders, and TryParse claims streams
 * whose start matches "TEXT". NLTextTextEditorContent.Load writes each string under a numbered
 * "--- n ---" line and turns U+FF20-wrapped values into {{...}}. Save splits the text on those
 * lines, reverses the placeholder conversion and hands the array to SaveModel.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AeonSake.BinaryTools.Streams;
using AeonSake.Blazor.Icons.Lucide;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Providers;

internal sealed class NLTextFileDataProvider : IFileDataProvider
{
    public NLTextFileDataProvider(IFileIconProvider iconProvider, ITextEditorProvider textEditorProvider)
    {
        iconProvider.Register<NLTextFileData, FileText>("#cccccc");
        // The tokenizer patterns mirror LineSeparatorRegex and TemplateValueWriteRegex, so what
        // gets highlighted as a separator or placeholder is what Save treats as one.
        textEditorProvider.Register<NLTextFileData>(new TextEditorOptions<NLTextFileData>()
        {
            DisplayName = "Neverland Text",
            Language = "nltxt",
            LanguageConfiguration = new TextEditorLanguageConfiguration()
            {
                AutoClosingPairs = [new TextEditorBracketPair("{{", "}}")]
            },
            TokenProvider = new TextEditorTokenProvider()
            {
                DefaultToken = string.Empty,
                IgnoreCase = true,
                Tokenizer = new Dictionary<string, TextEditorTokenMatch[]>()
                {
                    {
                        "root",
                        [
                            new TextEditorTokenMatch("^---\\s+\\d+\\s+---$", "delimiter"),
                            new TextEditorTokenMatch(@"(\{\{)([^\{\}]*)(\}\})", "delimiter", "attribute.name", "delimiter")
                        ]
                    }
                }
            },
            Factory = (file) => new NLTextTextEditorContent(file)
        });
    }
    
    public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
    {
        // Only the signature is checked here; the strings themselves are read when the editor
        // calls LoadModel.
        if (!stream.MatchAndReset("TEXT"u8))
        {
            file = null;
            return false;
        }

        file = new NLTextFileData(provider, parent);
        return true;
    }
}

internal sealed partial class NLTextTextEditorContent : ITextEditorContent
{
    private readonly NLTextFileData file;
    
    public NLTextTextEditorContent(NLTextFileData file)
    {
        this.file = file;
    }
    
    public async Task<string> Load()
    {
        var strings = await file.LoadModel();

        var sb = new System.Text.StringBuilder();
        // Pads the index to the digit count of the string count. For example, 120 strings give
        // "D3" and headers from "--- 000 ---" to "--- 119 ---". The doubled braces in the
        // interpolated string become single braces in the format.
        var format = $"--- {{0:D{strings.Length.ToString().Length}}} ---";
        for (var i = 0; i < strings.Length; i++)
        {
            sb.AppendLine(string.Format(format, i));
            // A string containing line breaks spans several lines under one header, and Save joins
            // those lines back with '\n'.
            sb.AppendLine(TemplateValueReadRegex().Replace(strings[i], (m) => "{{" + m.Groups[1].Value + "}}"));
        }

        return sb.ToString();
    }

    public async Task Save(string content)
    {
        var strings = new List<string>();
        var sb = new System.Text.StringBuilder();
        // hasSeparator stays false until the first header, so text before it is discarded and
        // content without any header saves as an empty array.
        var hasSeparator = false;
        var firstLine = true;

        using var reader = new StringReader(content);
        while (await reader.ReadLineAsync() is { } line)
        {
            if (LineSeparatorRegex().IsMatch(line))
            {
                // Each header closes the previous string. Header numbers are never parsed, so
                // strings are saved in the order they appear and renumbered on the next Load.
                if (hasSeparator)
                    strings.Add(sb.ToString());
                sb.Clear();

                hasSeparator = true;
                firstLine = true;
            }
            else
            {
                // Lines are joined with '\n' whatever ending the editor used, since ReadLineAsync
                // strips both "\r\n" and "\n".
                if (!firstLine)
                    sb.Append('\n');

                sb.Append(line);
                firstLine = false;
            }
        }

        if (hasSeparator)
        {
            // The line reader already dropped the newline written after the last string by Load.
            strings.Add(sb.ToString());
        }

        for (var i = 0; i < strings.Count; i++)
            strings[i] = TemplateValueWriteRegex().Replace(strings[i], (m) => "\uFF20" + m.Groups[1].Value + "\uFF20");

        await file.SaveModel(strings.ToArray());
    }

    [GeneratedRegex(@"^---\s+\d+\s+---$")]
    private partial Regex LineSeparatorRegex();

    [GeneratedRegex(@"\uFF20([^\uFF20]*)\uFF20")]
    private partial Regex TemplateValueReadRegex();

    [GeneratedRegex(@"\{\{([^\{\}]*)\}\}")]
    private partial Regex TemplateValueWriteRegex();
}
