using AeonSake.NintendoTools.Serializers;
using AeonSake.NintendoTools.Serializers.Byml;
using MsbtEditor.Editors;

namespace MsbtEditor.Providers;

/// <summary>
/// A byml file rendered in JSON format.
/// </summary>
/// <param name="file">File to display.</param>
internal sealed class BymlJsonTextEditorContent(BymlFileData file) : ITextEditorContent
{
    /// <summary>
    /// Shared by all instances since it holds no per-file state.
    /// </summary>
    private static readonly BymlJsonSerializer Serializer = new();

    /// <inheritdoc/>
    public bool IsReadOnly => true;

    /// <inheritdoc/>
    public async Task<string> Load()
    {
        var model = await file.LoadModel();
        return Serializer.Serialize(model);
    }

    /// <inheritdoc/>
    public Task Save(string content) => throw new NotImplementedException("Saving BYML is not yet supported.");
}
