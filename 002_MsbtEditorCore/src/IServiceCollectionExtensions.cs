using Microsoft.Extensions.DependencyInjection;
using YamlDotNet.Serialization;

namespace MsbtEditor.Core;

/// <summary>
/// Registration helpers for the editor's services.
/// </summary>
public static class IServiceCollectionExtensions
{
    /// <summary>
    /// Registers a scoped provider that is built at start-up, and as IFileDataProvider when it is one.
    /// </summary>
    public static IServiceCollection AddProvider<T>(this IServiceCollection services) where T : class
    {
        services.AddScoped<T>();
        if (typeof(IFileDataProvider).IsAssignableFrom(typeof(T)))
            services.AddScoped(typeof(IFileDataProvider), provider => provider.GetRequiredService<T>());
        return services.EnsureInitialized<T>();
    }

    /// <summary>
    /// Registers a scoped editor provider as TService and as IEditorProvider; TService is the last
    /// registration, so EnsureInitialized() applies to it.
    /// </summary>
    public static IServiceCollection AddEditorProvider<TService, TImpl>(this IServiceCollection services)
        where TService : class, IEditorProvider where TImpl : class, TService
    {
        services.AddScoped<IEditorProvider>(provider => provider.GetRequiredService<TService>());
        return services.AddScoped<TService, TImpl>();
    }

    /// <summary>
    /// Registers the settings of type T stored under the key.
    /// </summary>
    public static IServiceCollection AddSettings<T>(this IServiceCollection services, string key) where T : class, new()
    {
        services.AddSingleton<ISettingsTypeInfo>(new SettingsTypeInfo<T>(key));
        return services.AddSingleton<ISettingsProvider<T>>(provider =>
            new SettingsProvider<T>(key, provider.GetRequiredService<ISettingsService>()));
    }

    /// <summary>
    /// Registers the game-config section of type T stored under the key.
    /// </summary>
    public static IServiceCollection AddGameConfig<T>(this IServiceCollection services, string key) where T : ConfigBase, new()
    {
        services.AddSingleton<IGameConfigTypeInfo>(new GameConfigTypeInfo<T>(key));
        return services.AddScoped<IGameConfigProvider<T>>(provider =>
            new GameConfigProvider<T>(key, provider.GetRequiredService<IGameConfigService>()));
    }

    /// <summary>
    /// Registers a YAML converter for the settings and game-config files.
    /// </summary>
    public static IServiceCollection AddConfigConverter<T>(this IServiceCollection services)
        where T : class, IYamlTypeConverter
        => services.AddSingleton<IYamlTypeConverter, T>();

    /// <summary>
    /// Registers a scoped TImpl that is also resolved as TBase.
    /// </summary>
    public static IServiceCollection AddScopedWithBase<TBase, TImpl>(this IServiceCollection services)
        where TBase : class where TImpl : class, TBase
    {
        services.AddScoped<TImpl>();
        return services.AddScoped<TBase>(provider => provider.GetRequiredService<TImpl>());
    }

    /// <summary>
    /// Registers a singleton instance as TImpl and as TBase.
    /// </summary>
    public static IServiceCollection AddSingletonWithBase<TBase, TImpl>(this IServiceCollection services, TImpl instance)
        where TBase : class where TImpl : class, TBase
    {
        services.AddSingleton(instance);
        return services.AddSingleton<TBase>(instance);
    }

    /// <summary>
    /// Has T built as soon as the initialization services are resolved.
    /// </summary>
    public static IServiceCollection EnsureInitialized<T>(this IServiceCollection services) where T : class
        => services.AddScoped<IInitializationService, InitializationHandle<T>>();

    /// <summary>
    /// Has the service of the last registration built as soon as the initialization services are
    /// resolved.
    /// </summary>
    public static IServiceCollection EnsureInitialized(this IServiceCollection services)
        => services.AddScoped(typeof(IInitializationService),
            typeof(InitializationHandle<>).MakeGenericType(services[^1].ServiceType));
}
