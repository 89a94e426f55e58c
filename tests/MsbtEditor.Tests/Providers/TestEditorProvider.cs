using AeonSake.Blazor.Icons;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Tests.Providers;

/// <summary>
/// Keeps the text editors and icon that a provider registers, and opens files through the provider.
/// </summary>
internal sealed class TestEditorProvider : ITextEditorProvider, IFileIconProvider
{
    public List<TextEditorOptions> Editors { get; } = [];

    public void Register<T>(TextEditorOptions<T> options) where T : FileData => Editors.Add(options);

    public bool HasFactory<T>() where T : FileData => Editors.Count > 0;

    public IReadOnlyCollection<IEditorFactory> GetFactories<T>() where T : FileData => [];

    public void Register<T>(IIconBuilder builder) where T : FileData
    {
    }

    public IIconBuilder GetIcon<T>(T file) where T : FileData => throw new NotSupportedException();

    public IIconBuilder GetDefaultIcon() => throw new NotSupportedException();

    /// <summary>
    /// The content of the editor with the display name, as the editor opens it for the file.
    /// </summary>
    public ITextEditorContent Content<T>(string displayName, T file) where T : FileData
        => ((TextEditorOptions<T>)Editors.Single(editor => editor.DisplayName == displayName)).Factory(file);

    /// <summary>
    /// Detects the bytes with the provider, registering its editors in the given or a new instance, and returns the
    /// file and its last registered text content.
    /// </summary>
    public static (T File, ITextEditorContent Content) Open<T>(Func<TestEditorProvider, IFileDataProvider> create, string name, byte[] bytes, TestEditorProvider? editors = null) where T : FileData
    {
        editors ??= new TestEditorProvider();
        Assert.True(create(editors).TryParse(new MemoryStream(bytes), new VirtualFileStorageProvider(name, bytes), null!, null, out var file));
        return ((T)file, ((TextEditorOptions<T>)editors.Editors[^1]).Factory((T)file));
    }
}
