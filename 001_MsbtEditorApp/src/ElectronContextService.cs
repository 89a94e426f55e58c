using ElectronNET.API;
using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// Electron implementation of the browser context service. Uses Electron's WebContents
/// API to zoom the page and to open the development tools.
/// </summary>
internal sealed class ElectronContextService : IBrowserContextService, IDisposable
{
    private readonly ElectronWindowHandle _windowHandle;
    /// <summary>
    /// Static fields are set before any instance exists, so this initializer can use ZoomFactors
    /// and DefaultIndex declared below.
    /// </summary>
    private readonly StepController<double> _zoomController = new(ZoomFactors, DefaultIndex);

    private static readonly double[] ZoomFactors = [0.25, 0.33, 0.5, 0.66, 0.75, 0.8, 0.9, 1.0, 1.1, 1.25, 1.5, 1.75,
                                                    2.0, 2.5, 3.0, 4.0, 5.0];
    /// <summary>
    /// Index 7 is 1.0 in ZoomFactors, i.e. 100%; shift it whenever entries are added or removed
    /// before 1.0.
    /// </summary>
    private const int DefaultIndex = 7;

    /// <summary>
    /// Initializes an instance of the <see cref="ElectronContextService"/> class.
    /// </summary>
    /// <param name="windowHandle">Handle to the Electron window.</param>
    public ElectronContextService(ElectronWindowHandle windowHandle)
    {
        _windowHandle = windowHandle;
        _zoomController.ValueChanged += OnZoomChanged;
    }

    /// <inheritdoc />
    public double CurrentZoom => _zoomController.Current;

    /// <inheritdoc />
    public bool CanZoomIn => _zoomController.CanIncrement;

    /// <inheritdoc />
    public bool CanZoomOut => _zoomController.CanDecrement;

    /// <inheritdoc />
    public event EventHandler? ZoomChanged;

    /// <inheritdoc />
    public Task ZoomIn()
    {
        _zoomController.Increment();

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task ZoomOut()
    {
        _zoomController.Decrement();

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task ResetZoom()
    {
        _zoomController.Reset();

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task ShowDevTools()
    {
        _windowHandle.Window.WebContents.OpenDevTools();

        return Task.CompletedTask;
    }

    /// <summary>
    /// Applies the new factor to the page before raising ZoomChanged; the event carries no value,
    /// so handlers read CurrentZoom.
    /// </summary>
    private void OnZoomChanged(object? sender, double value)
    {
        _windowHandle.Window.WebContents.SetZoomFactor(value);

        ZoomChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Disposes the instance.
    /// </summary>
    public void Dispose()
    {
        // Only detaches the handler; the window is left as it is.
        _zoomController.ValueChanged -= OnZoomChanged;
    }
}
