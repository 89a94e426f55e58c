using System.Diagnostics.CodeAnalysis;
using AeonSake.BinaryTools.Streams;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Providers;

/// <summary>
/// Recognises MSBP message projects and registers their read-only text view.
/// </summary>
internal sealed class MsbpFileDataProvider : IFileDataProvider
{
    /// <summary>
    /// Creates the provider and registers the MSBP text editor.
    /// </summary>
    public MsbpFileDataProvider(ITextEditorProvider textEditorProvider)
    {
        textEditorProvider.Register(new TextEditorOptions<MsbpFileData>
        {
            DisplayName = "MSBP",
            Language = "msbp",
            Factory = file => new MsbpTextEditorContent(file)
        });
    }

    /// <inheritdoc />
    public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
    {
        if (!stream.MatchAndReset("MsgPrjBn"u8))
        {
            file = null;
            return false;
        }

        file = new MsbpFileData(provider, parent);
        return true;
    }
}
