namespace MsbtEditor.Core;

/// <summary>
/// Zoom and developer tools of the window's browser.
/// </summary>
public interface IBrowserContextService
{
    /// <summary>
    /// The zoom factor.
    /// </summary>
    double CurrentZoom { get; }

    /// <summary>
    /// Whether a larger zoom step exists.
    /// </summary>
    bool CanZoomIn { get; }

    /// <summary>
    /// Whether a smaller zoom step exists.
    /// </summary>
    bool CanZoomOut { get; }

    /// <summary>
    /// Raised when the zoom changes.
    /// </summary>
    event EventHandler? ZoomChanged;

    /// <summary>
    /// Zooms in one step.
    /// </summary>
    Task ZoomIn();

    /// <summary>
    /// Zooms out one step.
    /// </summary>
    Task ZoomOut();

    /// <summary>
    /// Restores the default zoom.
    /// </summary>
    Task ResetZoom();

    /// <summary>
    /// Opens the developer tools.
    /// </summary>
    Task ShowDevTools();
}
