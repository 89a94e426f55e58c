namespace MsbtEditor.Core;

/// <summary>
/// One application window.
/// </summary>
public interface IWindowHandle
{
    /// <summary>
    /// Handler asked before the window closes; true keeps it open.
    /// </summary>
    delegate bool WindowClosingEventHandler(object? sender, EventArgs args);

    /// <summary>
    /// Raised before the window closes.
    /// </summary>
    event WindowClosingEventHandler? WindowClosing;

    /// <summary>
    /// Raised after the window closed.
    /// </summary>
    event EventHandler? WindowClosed;

    /// <summary>
    /// The window title.
    /// </summary>
    string Title { get; }

    /// <summary>
    /// Changes the window title.
    /// </summary>
    void SetTitle(string title);

    /// <summary>
    /// Shows the window.
    /// </summary>
    void Show();

    /// <summary>
    /// Hides the window.
    /// </summary>
    void Hide();

    /// <summary>
    /// Brings the window to the front.
    /// </summary>
    void Focus();

    /// <summary>
    /// Asks the window to close; false when it stayed open.
    /// </summary>
    Task<bool> Close();
}
