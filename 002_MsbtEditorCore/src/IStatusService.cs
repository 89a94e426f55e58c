namespace MsbtEditor.Core;

/// <summary>
/// Holds the status-bar message.
/// </summary>
public interface IStatusService
{
    /// <summary>
    /// The current message.
    /// </summary>
    string Message { get; }

    /// <summary>
    /// Raised when the message changes.
    /// </summary>
    event EventHandler? StatusChanged;

    /// <summary>
    /// Replaces the message.
    /// </summary>
    void Set(string message);
}
