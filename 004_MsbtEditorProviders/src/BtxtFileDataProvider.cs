using System.Diagnostics.CodeAnalysis;
using AeonSake.BinaryTools.Streams;
using AeonSake.Blazor.Icons.Lucide;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Providers;

/// <summary>
/// Recognises BTXT files and registers their text editor.
/// </summary>
internal sealed class BtxtFileDataProvider : IFileDataProvider
{
    /// <summary>
    /// Creates the provider and registers the BTXT icon and text editor.
    /// </summary>
    public BtxtFileDataProvider(IFileIconProvider iconProvider, ITextEditorProvider textEditorProvider)
    {
        iconProvider.Register<BtxtFileData, FileText>("#cccccc");
        textEditorProvider.Register(new TextEditorOptions<BtxtFileData>
        {
            DisplayName = "BTXT",
            Language = "btxt",
            Factory = file => new BtxtTextEditorContent(file)
        });
    }

    /// <inheritdoc />
    public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
    {
        if (!stream.MatchAndReset("BTXT"u8))
        {
            file = null;
            return false;
        }

        file = new BtxtFileData(provider, parent);
        return true;
    }
}
