using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// Holds the status-bar message of one window.
/// </summary>
internal sealed class StatusService : IStatusService
{
    /// <inheritdoc />
    public string Message { get; private set; } = string.Empty;

    /// <inheritdoc />
    public event EventHandler? StatusChanged;

    /// <inheritdoc />
    public void Set(string message)
    {
        Message = message;
        StatusChanged?.Invoke(this, EventArgs.Empty);
    }
}
