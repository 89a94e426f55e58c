/*
 * Detects DARC archives, creates their container file objects and sets how they appear in the file
 * browser. They get a custom icon and a context menu entry that opens the alignment check dialog
 * for the clicked archive. TryParse only checks whether the reader accepts the stream; children
 * are not read until the container loads them.
 */
using System.Diagnostics.CodeAnalysis;
using AeonSake.Blazor.Icons.Lucide;
using AeonSake.NintendoTools.FileFormats.Darc;
using MsbtEditor.Core;
using MsbtEditor.Providers.Components.Dialogs;

namespace MsbtEditor.Providers;

/// <summary>
/// Provides <see cref="DarcFileData"/> instances.
/// </summary>
internal sealed class DarcFileDataProvider : IFileDataProvider
{
    /// <summary>
    /// SVG path markup passed as the icon in the DarcFileData registration.
    /// </summary>
    private const string Icon = """
        <path d="M19.5 21.464c-0.588 0.341 -1.272 0.536 -2 0.536c-2.208 -0 -4 -1.792 -4 -4c-0 -2.208 1.792 -4 4 -4c0.728 -0 1.412 0.195 2 0.536"/><path d="M4.5 14l0 8"/><path d="M4.5 14l3 0c1.104 0 2 0.896 2 2c0 1.104 -0.896 2 -2 2c0 -0 2 4 2 4"/><path d="M7.5 18l-3 -0"/><path d="M13 10l3.5 -8l3.5 8"/><path d="M19 8l-5 0"/><path d="M9 8c0 1.104 -0.896 2 -2 2c-1.104 0 0 0 0 0l-3 0l0 -8l3 0l0 0c1.104 0 2 0.896 2 2l0 4"/>
        """;
    
    private readonly IGameConfigProvider<DarcConfig> _configProvider;
    private readonly IFilePathProvider _filePathProvider;
    
    public DarcFileDataProvider(IGameConfigProvider<DarcConfig> configProvider, IFileIconProvider iconProvider, IFileBrowserContextActionProvider contextActionProvider, IDialogService dialogService, IFilePathProvider filePathProvider)
    {
        _configProvider = configProvider;
        _filePathProvider = filePathProvider;
        iconProvider.Register<DarcFileData>(Icon, "#36d1cc");
        // The callback receives the clicked file, so the dialog is given that specific archive
        // under the File parameter.
        contextActionProvider.Add<DarcFileData>((actions, file) =>
        {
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
                            dialogService.ShowDialog<AlignmentCheckDialog>(new DialogParameters
                            {
                                { "File", file }
                            });

                            // The dialog is shown without being awaited, so the action finishes at
                            // once.
                            return Task.CompletedTask;
                        }
                    }
                ]
            });
        });
    }

    public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
    {
        if (!DarcFileReader.CanReadStatic(stream))
        {
            file = null;
            return false;
        }
        
        // Shares this provider's config and path providers, so every archive uses the same game
        // config lookup.
        file = new DarcFileData(fileFactory, _configProvider, _filePathProvider, provider, parent);
        return true;
    }
}
