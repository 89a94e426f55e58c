using AeonSake.Blazor.Icons;

namespace MsbtEditor.Core;

/// <summary>
/// Icons shown for each type of file.
/// </summary>
public interface IFileIconProvider
{
    /// <summary>
    /// Registers the icon of a file type.
    /// </summary>
    void Register<T>(IIconBuilder builder) where T : FileData;

    /// <summary>
    /// Gets the icon of a file, or the default icon.
    /// </summary>
    IIconBuilder GetIcon<T>(T file) where T : FileData;

    /// <summary>
    /// Gets the icon of files with no registered icon.
    /// </summary>
    IIconBuilder GetDefaultIcon();
}
