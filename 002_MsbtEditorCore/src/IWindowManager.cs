namespace MsbtEditor.Core;

/// <summary>
/// Creates and tracks the application windows.
/// </summary>
public interface IWindowManager
{
    /// <summary>
    /// The open windows.
    /// </summary>
    IEnumerable<IWindowHandle> Handles { get; }

    /// <summary>
    /// Raised when a window opens or closes.
    /// </summary>
    event EventHandler? HandlesChanged;

    /// <summary>
    /// Opens a new window that loads the given paths.
    /// </summary>
    Task Create(params IEnumerable<string> paths);
}
