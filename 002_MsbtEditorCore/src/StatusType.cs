namespace MsbtEditor.Core;

/// <summary>
/// Kind of a status message, shown as its icon.
/// </summary>
public enum StatusType
{
    /// <summary>
    /// A success.
    /// </summary>
    Success,
    /// <summary>
    /// A warning.
    /// </summary>
    Warning,
    /// <summary>
    /// An error.
    /// </summary>
    Error
}
