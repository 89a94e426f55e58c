/*
 * Maps file data types to icons. Register keys an icon by the type T, while GetIcon looks up the
 * file's runtime type, not T, and falls back to the grey question-mark icon when nothing matches.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using AeonSake.Blazor.Icons.Lucide;
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class FileIconProvider : IFileIconProvider
{
    private readonly TypeDictionary<IIconBuilder> _iconCache = new();

    private static readonly IIconBuilder DefaultIcon = LucideIconBuilder.Create<CircleQuestionMark>("#c5c5c5");

    public void Register<T>(IIconBuilder builder)
        where T : FileData
    {
        _iconCache.Add<T>(builder);
    }

    public IIconBuilder GetIcon<T>(T file)
        where T : FileData => _iconCache.GetOrDefault(file.GetType(), DefaultIcon);

    public IIconBuilder GetDefaultIcon()
    {
        return DefaultIcon;
    }
}
