/*
 * Holds the zoom and transparency state for showing IMediaViewerData. Zoom steps through a fixed
 * factor table from the toolbar actions or Shift+wheel, and resets whenever the media type
 * changes.
 */
using AeonSake.Blazor.Icons.Lucide;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MsbtEditor.Core;

namespace MsbtEditor.Editors.Components.MediaViewer;

public partial class MediaViewer : IEditorComponent
{

    [Parameter, EditorRequired]
    public IEditorData EditorData { get; set; } = null!;

    private static readonly double[] ZoomFactors = [.25, .33, .5, .66, .75, .8, .9, 1.0, 1.1, 1.25, 1.5, 1.75, 2.0, 2.5, 3.0, 4.0, 5.0];
    /// <summary>
    /// Index 7 of ZoomFactors is 1.0, so the default is 100% zoom.
    /// </summary>
    private const int DefaultIndex = 7;
    private readonly StepController<double> _zoomController = new(ZoomFactors, DefaultIndex);
    private IMediaViewerData? _data;
    private bool _transparent;
    private bool _preventWheel;

    public Task Focus() => Task.CompletedTask;

    protected override void OnParametersSet()
    {
        var data = EditorData as IMediaViewerData;

        // The null-propagated types are compared too. Switching from Image to Video, or to data
        // that is not IMediaViewerData, resets zoom, while Image to Image keeps it.
        if (data?.Type != _data?.Type)
            _zoomController.Reset();

        _data = data;
    }

    private void OnZoomScroll(WheelEventArgs args)
    {
        if (args.ShiftKey)
        {
            // The flag is true only while Shift is held on the wheel. Scrolling down (positive
            // DeltaY) zooms out, scrolling up zooms in, and a zero delta changes nothing.
            _preventWheel = true;

            if (args.DeltaY > 0)
                _zoomController.Decrement();
            else if (args.DeltaY < 0)
                _zoomController.Increment();
        }
        else
        {
            _preventWheel = false;
        }
    }

    private void ZoomIn() => _zoomController.Increment();
    private void ZoomOut() => _zoomController.Decrement();
    private void ResetZoom() => _zoomController.Reset();
    private void ToggleTransparency() => _transparent = !_transparent;
}
