namespace MsbtEditor.Core;

/// <summary>
/// Helpers for versions.
/// </summary>
public static class VersionExtensions
{
    /// <summary>
    /// The lowest version, 0.0.0.
    /// </summary>
    public static Version Min { get; } = new(0, 0, 0);

    /// <summary>
    /// Compares major, minor and patch with the other version's major, minor and build; a missing
    /// build counts as 0.
    /// </summary>
    public static int CompareTo(this VersionInfo version, Version other)
        => new Version(version.Major, version.Minor, version.Patch)
            .CompareTo(new Version(other.Major, other.Minor, Math.Max(other.Build, 0)));
}
