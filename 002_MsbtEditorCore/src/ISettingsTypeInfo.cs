namespace MsbtEditor.Core;

/// <summary>
/// Maps a settings key to its settings type.
/// </summary>
public interface ISettingsTypeInfo
{
    /// <summary>
    /// The key in the settings file.
    /// </summary>
    string Key { get; }

    /// <summary>
    /// The settings type.
    /// </summary>
    Type Type { get; }
}
