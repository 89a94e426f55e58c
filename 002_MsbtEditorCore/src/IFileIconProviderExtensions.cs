using AeonSake.Blazor.Icons.Lucide;

namespace MsbtEditor.Core;

/// <summary>
/// Shorthands for registering file icons.
/// </summary>
public static class IFileIconProviderExtensions
{
    /// <summary>
    /// Registers an icon drawn from SVG markup in the given colour.
    /// </summary>
    public static void Register<T>(this IFileIconProvider provider, string content, string color) where T : FileData
        => provider.Register<T>(new CustomFileIconBuilder(content, color));

    /// <summary>
    /// Registers a Lucide icon in the given colour.
    /// </summary>
    public static void Register<T, TIcon>(this IFileIconProvider provider, string color) where T : FileData where TIcon : LucideIcon
        => provider.Register<T>(LucideIconBuilder.Create<TIcon>(color));
}
