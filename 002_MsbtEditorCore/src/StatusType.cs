namespace MsbtEditor.Core;

/// <summary>
/// Kind of a status message, shown as its icon.
/// </summary>
public enum StatusType
{
    Success,
    Warning,
    Error
}
