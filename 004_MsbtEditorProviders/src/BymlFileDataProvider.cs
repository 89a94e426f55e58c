/*
 * Sets up BYML support. The constructor registers an icon and a YAML and a JSON text editor for
 * BymlFileData. TryParse creates a BymlFileData for any stream that passes the BYML reader's
 * static check.
 */
using MsbtEditor.Core;
using MsbtEditor.Editors;
using System.Diagnostics.CodeAnalysis;
using AeonSake.NintendoTools.FileFormats.Byml;

namespace MsbtEditor.Providers;

internal sealed class BymlFileDataProvider : IFileDataProvider
{
    private readonly IGameConfigProvider<BymlConfig> _configProvider;

    public BymlFileDataProvider(IGameConfigProvider<BymlConfig> configProvider, IFileIconProvider iconProvider,
        ITextEditorProvider textEditorProvider)
    {
        _configProvider = configProvider;
        // The icon is given as SVG path markup together with a colour.
        iconProvider.Register<BymlFileData>("""<path d="M15.5 14l0 8l5 0"/><path d="M3.5 22l0 -8l4 4l4 -4l0 8"/><path d="M13.5 2l3 4l3 -4"/><path d="M16.5 6l0 4"/><path d="M7.5 10l-3 0l0 -8l3 0c1.104 0 2 0.896 2 2c0 1.104 -0.896 2 -2 2c1.104 0 2 0.896 2 2c0 1.104 -0.896 2 -2 2"/><path d="M7.5 6l-3 0"/>""", "#88f257");

        // Two editors are registered for the same file type, YAML and then JSON. Each has its own
        // factory that wraps the file.
        textEditorProvider.Register<BymlFileData>(new TextEditorOptions<BymlFileData>
        {
            DisplayName = "YAML",
            Language = "yaml",
            TabSize = 2,
            Factory = file => new BymlYamlTextEditorContent(file)
        });
        textEditorProvider.Register<BymlFileData>(new TextEditorOptions<BymlFileData>
        {
            DisplayName = "JSON",
            Language = "json",
            TabSize = 2,
            Factory = file => new BymlJsonTextEditorContent(file)
        });
    }

    public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory,
        ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
    {
        // The config provider stored by the constructor is handed to each file it creates.
        if (BymlFileReader.CanReadStatic(stream))
        {
            file = new BymlFileData(_configProvider, provider, parent);
            return true;
        }

        // When the stream fails the check, the out value is null and false is returned.
        file = null;
        return false;
    }
}
