using System.Globalization;

namespace MsbtEditor.App;

/// <summary>
/// The application's display title, set by the project file.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
internal sealed class ProjectTitleAttribute(string title) : Attribute
{
    /// <summary>
    /// The title.
    /// </summary>
    public string Title { get; } = title;
}

/// <summary>
/// The commit the application was built from, set by the project file.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
internal sealed class GitHashAttribute(string hash) : Attribute
{
    /// <summary>
    /// The commit hash; empty when unknown.
    /// </summary>
    public string Hash { get; } = hash;
}

/// <summary>
/// When the application was built (an ISO 8601 time), set by the project file.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
internal sealed class BuildTimeAttribute(string time) : Attribute
{
    /// <summary>
    /// The build time in UTC.
    /// </summary>
    public DateTime Time { get; } = DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
}

/// <summary>
/// The project's web page, set by the project file.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
internal sealed class ProjectUrlAttribute(string url) : Attribute
{
    /// <summary>
    /// The URL.
    /// </summary>
    public string Url { get; } = url;
}
