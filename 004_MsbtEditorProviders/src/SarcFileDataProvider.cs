/*
 * Recognises SARC archives for the file browser. The constructor registers the archive icon and a
 * context action that opens the alignment check dialog for the clicked SARC file. TryParse accepts
 * a stream only when the SARC reader's own check passes, and it wraps the stream's storage in a
 * SarcFileData. That object is handed the file factory, the SARC game config provider and the path
 * provider kept from construction.
 */
using System.Diagnostics.CodeAnalysis;
using AeonSake.Blazor.Icons.Lucide;
using AeonSake.NintendoTools.FileFormats.Sarc;
using MsbtEditor.Core;
using MsbtEditor.Providers.Components.Dialogs;

namespace MsbtEditor.Providers;

/// <summary>
/// Provides <see cref="SarcFileData"/> instances.
/// </summary>
internal sealed class SarcFileDataProvider : IFileDataProvider
{
    /// <summary>
    /// SVG path data for the archive icon: the DARC icon with an S in place of the D.
    /// </summary>
    private const string Icon = """
        <path d="M19.5 21.464c-0.588 0.341 -1.272 0.536 -2 0.536c-2.208 -0 -4 -1.792 -4 -4c-0 -2.208 1.792 -4 4 -4c0.728 -0 1.412 0.195 2 0.536"/><path d="M4.5 14l0 8"/><path d="M4.5 14l3 0c1.104 0 2 0.896 2 2c0 1.104 -0.896 2 -2 2c0 -0 2 4 2 4"/><path d="M7.5 18l-3 -0"/><path d="M13 10l3.5 -8l3.5 8"/><path d="M19 8l-5 0"/><path d="M9 3c-0.5 -0.6 -1.2 -1 -2 -1l-0.5 0c-1.4 0 -2.5 0.9 -2.5 2c0 1.1 1.1 2 2.5 2c1.4 0 2.5 0.9 2.5 2c0 1.1 -1.1 2 -2.5 2l-0.5 0c-0.8 0 -1.5 -0.4 -2 -1"/>
        """;

    /// <summary>
    /// Both fields are used only to pass on to each SarcFileData that TryParse creates.
    /// </summary>
    private readonly IGameConfigProvider<SarcConfig> _configProvider;
    private readonly IFilePathProvider _filePathProvider;

    public SarcFileDataProvider(IGameConfigProvider<SarcConfig> configProvider, IFileIconProvider iconProvider, IFileBrowserContextActionProvider contextActionProvider, IDialogService dialogService, IFilePathProvider filePathProvider)
    {
        _configProvider = configProvider;
        _filePathProvider = filePathProvider;
        iconProvider.Register<SarcFileData>(Icon, "#36a6d1");
        // The callback gets the file the menu was opened on, so each archive's action opens the
        // dialog for that archive only.
        contextActionProvider.Add<SarcFileData>((actions, file) =>
        {
            // Same group as the DARC action, so aligned containers show it in the same place.
            actions.Add(new ContextActionGroup
            {
                Id = "aligned-container",
                Order = 100,
                Actions =
                [
                    new ContextAction
                    {
                        Label = "Check Alignment",
                        Icon = LucideIconBuilder.Create<Binary>(),
                        OnClick = () =>
                        {
                            // The dialog receives the file under the parameter key "File".
                            dialogService.ShowDialog<AlignmentCheckDialog>(new DialogParameters
                            {
                                { "File", file }
                            });

                            // The action does no awaited work of its own, so it returns an already
                            // completed task.
                            return Task.CompletedTask;
                        }
                    }
                ]
            });
        });
    }

    /// <inheritdoc />
    public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
    {
        // Unlike the providers that compare a magic string with MatchAndReset, this provider
        // leaves the decision to the SARC reader's own check of the stream.
        if (!SarcFileReader.CanReadStatic(stream))
        {
            file = null;
            return false;
        }

        // Children are unpacked lazily when the container is loaded.
        file = new SarcFileData(fileFactory, _configProvider, _filePathProvider, provider, parent);
        return true;
    }
}
