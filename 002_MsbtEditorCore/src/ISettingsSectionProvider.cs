namespace MsbtEditor.Core;

/// <summary>
/// Collects the sections of the settings dialog.
/// </summary>
public interface ISettingsSectionProvider
{
    /// <summary>
    /// Adds entries under a section title.
    /// </summary>
    void Add(string title, IEnumerable<IOptionsEntry> entries);
}
