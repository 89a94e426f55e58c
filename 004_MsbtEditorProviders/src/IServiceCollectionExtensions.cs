using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.Core;

namespace MsbtEditor.Providers;

/// <summary>
/// Registration of the file formats.
/// </summary>
public static class IServiceCollectionExtensions
{
    /// <summary>
    /// Registers the file data providers, their game-config sections and the config converters.
    /// </summary>
    public static IServiceCollection AddProviders(this IServiceCollection services)
    {
        // Files are offered to the providers in this order. BCSV detection is a heuristic, so it
        // stays last.
        services.AddProvider<SarcFileDataProvider>();
        services.AddProvider<DarcFileDataProvider>();
        services.AddProvider<NarcFileDataProvider>();
        services.AddProvider<RarcFileDataProvider>();
        services.AddProvider<ArcFileDataProvider>();
        services.AddProvider<MsbtFileDataProvider>();
        services.AddProvider<MsbpFileDataProvider>();
        services.AddProvider<BymlFileDataProvider>();
        services.AddProvider<NLTextFileDataProvider>();
        services.AddProvider<BtxtFileDataProvider>();
        services.AddProvider<ImageFileDataProvider>();
        services.AddProvider<AudioFileDataProvider>();
        services.AddProvider<BcsvFileDataProvider>();

        services.AddGameConfig<SarcConfig>("Sarc");
        services.AddGameConfig<DarcConfig>("Darc");
        services.AddGameConfig<BymlConfig>("Byml");
        services.AddGameConfig<BcsvConfig>("Bcsv");
        services.AddGameConfig<MsbtConfig>("Msbt");

        services.AddConfigConverter<AlignmentTableConverter>();
        return services;
    }
}
