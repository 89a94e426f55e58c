/*
 * Adds MSBT file support to the editor host. The constructor registers an icon and a text editor
 * setup for MsbtFileData: syntax coloring, bracket auto-closing, completion and hover. TryParse
 * later claims any stream that MsbtFileReader recognizes. One config provider is shared by the
 * editor content factory, the completion and hover providers, and every MsbtFileData created here.
 * The completion provider is built once, here, and is disposed together with this provider.
 */
using System.Diagnostics.CodeAnalysis;
using AeonSake.NintendoTools.FileFormats.Msbt;
using AeonSake.NintendoTools.FileFormats.Msbt.Sections;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Providers;

internal sealed class MsbtFileDataProvider : IFileDataProvider
{
    /// <summary>
    /// Holds SVG path elements only, with no enclosing svg element. The constructor passes this
    /// markup, with a hex color, to the icon provider.
    /// </summary>
    private const string Icon = "<path d=\"M13 14l7 -0\"/><path d=\"M16.5 14l0 8\"/><path d=\"M7 22l-3 -0l0 -8l3 -0c1.104 -0 2 0.896 2 2c0 1.104 -0.896 2 -2 2c1.104 -0 2 0.896 2 2c0 1.104 -0.896 2 -2 2\"/><path d=\"M7 18l-3 -0\"/><path d=\"M15.5 8c0 1.104 1.12 2 2.5 2c1.38 0 2.5 -0.896 2.5 -2c0 -1.104 -0.831 -1.657 -2.5 -2c-1.927 -0.397 -2.5 -0.896 -2.5 -2c0 -1.104 1.12 -2 2.5 -2c1.38 0 2.5 0.896 2.5 2\"/><path d=\"M3.5 10l0 -8l4 4l4 -4l0 8\"/>";
    
    private readonly IGameConfigProvider<MsbtConfig> _configProvider;
    /// <summary>
    /// Created once from the same config provider and handed to the text editor options. Dispose
    /// disposes it, so this class owns its lifetime.
    /// </summary>
    private readonly MsbtTextEditorCompletionItemProvider _completionItemProvider;
    
    /// <summary>
    /// Registration is a side effect of construction. The config provider is kept for TryParse and
    /// is also passed straight into the editor content factory and the hover provider.
    /// </summary>
    public MsbtFileDataProvider(IGameConfigProvider<MsbtConfig> configProvider, IFileIconProvider iconProvider, ITextEditorProvider textEditorProvider)
    {
        _configProvider = configProvider;
        _completionItemProvider = new MsbtTextEditorCompletionItemProvider(configProvider);
        
        iconProvider.Register<MsbtFileData>(Icon, "#599dd4");
        // The tokenizer has four states. In root, a line that is exactly %%% enters header, and a
        // line that is exactly --- enters message. Each of those states pops on its own marker
        // line and colors key: value lines, with the text up to the first colon as delimiter. The
        // {{---}} rules sit before the tag rule because '-' is a valid name character, so the tag
        // rule would otherwise read --- as a tag name. The opener cannot match right after {{/
        // because / is not a name character. In tag, the plain quoted-string rule comes after the
        // typed ones, so x="0x1F" colors as number.hex, and }} pops.
        textEditorProvider.Register<MsbtFileData>(new TextEditorOptions<MsbtFileData>
        {
            DisplayName = "MSBT",
            Language = "msbt",
            TabSize = 2,
            Factory = file => new MsbtTextEditorContent(file, configProvider),
            LanguageConfiguration = new TextEditorLanguageConfiguration
            {
                AutoClosingPairs =
                [
                    new TextEditorBracketPair("{{", "}}"),
                    new TextEditorBracketPair("[", "]")
                ]
            },
            TokenProvider = new TextEditorTokenProvider
            {
                DefaultToken = string.Empty,
                IgnoreCase = true,
                Tokenizer = new Dictionary<string, TextEditorTokenMatch[]>
                {
                    ["root"] =
                    [
                        new TextEditorTokenMatch(
                            regex: "^%%%$",
                            tokens: ["delimiter", "@header"]
                        ),
                        new TextEditorTokenMatch(
                            regex: "^---$",
                            tokens: ["delimiter", "@message"]
                        ),
                        new TextEditorTokenMatch(
                            regex: @"^(\{\{)(---)(\}\})$",
                            tokens: ["delimiter", string.Empty, "delimiter"]
                        ),
                        new TextEditorTokenMatch(
                            regex: @"^(\{\{)(\{\{---\}\})(\}\})$",
                            tokens: ["delimiter", string.Empty, "delimiter"]
                        ),
                        new TextEditorTokenMatch(
                            regex: @"(\{\{\s*)([A-Za-z0-9_\-.]+:[A-Za-z0-9_\-.]+|[A-Za-z0-9_\-.]+)",
                            tokens: ["delimiter", new TextEditorTokenType("keyword", "@tag")]
                        ),
                        new TextEditorTokenMatch(
                            regex: @"(\{\{\s*\/\s*)([A-Za-z0-9_\-.]+:[A-Za-z0-9_\-.]+|[A-Za-z0-9_\-.]+)(\s*\}\})",
                            tokens: ["delimiter", "keyword", "delimiter"]
                        )
                    ],
                    ["header"] =
                    [
                        new TextEditorTokenMatch(
                            regex: @"^([^:]+:)(.*)",
                            tokens: ["delimiter", "keyword"]
                        ),
                        new TextEditorTokenMatch(
                            regex: "^%%%$",
                            tokens: ["delimiter", "@pop"]
                        )
                    ],
                    ["message"] =
                    [
                        new TextEditorTokenMatch(
                            regex: @"^([^:]+:)(.*)",
                            tokens: ["delimiter", "keyword"]
                        ),
                        new TextEditorTokenMatch(
                            regex: "^---$",
                            tokens: ["delimiter", "@pop"]
                        )
                    ],
                    ["tag"] =
                    [
                        new TextEditorTokenMatch(
                            regex: """([A-Za-z0-9_\-.]+)(=)("\s*)(true|false)(\s*")""",
                            tokens: ["attribute.name", "delimiter", "attribute.value", "keyword", "attribute.value"]
                        ),
                        new TextEditorTokenMatch(
                            regex: """([A-Za-z0-9_\-.]+)(=)("\s*)(0[xX][0-9a-fA-F]+)(\s*")""",
                            tokens: ["attribute.name", "delimiter", "attribute.value", "number.hex", "attribute.value"]
                        ),
                        new TextEditorTokenMatch(
                            regex: """([A-Za-z0-9_\-.]+)(=)("\s*)(0[bB][01]+)(\s*")""",
                            tokens: ["attribute.name", "delimiter", "attribute.value", "number.hex", "attribute.value"]
                        ),
                        new TextEditorTokenMatch(
                            regex: """([A-Za-z0-9_\-.]+)(=)("\s*)(-?\d+\.\d+)(\s*")""",
                            tokens: ["attribute.name", "delimiter", "attribute.value", "number.float", "attribute.value"]
                        ),
                        new TextEditorTokenMatch(
                            regex: """([A-Za-z0-9_\-.]+)(=)("\s*)(-?\d+)(\s*")""",
                            tokens: ["attribute.name", "delimiter", "attribute.value", "number", "attribute.value"]
                        ),
                        new TextEditorTokenMatch(
                            regex: """([A-Za-z0-9_\-.]+)(=)("[^"]*")""",
                            tokens: ["attribute.name", "delimiter", "attribute.value"]
                        ),
                        new TextEditorTokenMatch(
                            regex: @"\}\}",
                            tokens: ["delimiter", "@pop"]
                        )
                    ]
                }
            },
            CompletionItemProvider = _completionItemProvider,
            HoverProvider = new MsbtTextEditorHoverProvider(configProvider)
        });
    }

    /// <summary>
    /// Recognition rests entirely on MsbtFileReader.CanReadStatic. The returned MsbtFileData is
    /// built from the config provider, storage provider and parent; the stream itself is not passed
    /// to it.
    /// </summary>
    public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
    {
        if (MsbtFileReader.CanReadStatic(stream))
        {
            file = new MsbtFileData(_configProvider, provider, parent);
            return true;
        }

        // The out value is null whenever false is returned, which matches the MaybeNullWhen(false)
        // contract. Callers may use file only after a true result.
        file = null;
        return false;
    }

    public void Dispose()
    {
        // Only the completion provider is disposed. The config, icon and editor providers come
        // from the caller and are left untouched.
        _completionItemProvider.Dispose();
    }
}
