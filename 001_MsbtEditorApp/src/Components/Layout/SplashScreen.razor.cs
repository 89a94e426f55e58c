/*
 * Shows a splash overlay with the app icon, title, version and a loading bar, and removes it once
 * the app has finished initializing and at least two seconds have passed since the first render.
 * Two flags record those conditions, and TryFadeOut, called from both completion handlers,
 * proceeds only when both are set. It first re-renders with the ready class, then waits 500 ms and
 * drops the overlay from the tree.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MsbtEditor.Core;
using MsbtEditor.Core.Components.Icons;
using MsbtEditor.Core.Components.Inputs;
using System;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;

namespace MsbtEditor.App.Components.Layout;

public class SplashScreen : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_visible)
        {
            builder.OpenElement(0, "div");
            // The ready class is added as soon as both conditions hold, half a second before the
            // element is removed.
            builder.AddAttribute(1, "class", "container" + ((_initialized && _timerElapsed) ? " ready" : ""));
            builder.AddAttribute(2, "b-1gktnjhf7a");
            // The first render emits only the empty container; the content appears on the
            // re-render requested from OnAfterRenderAsync.
            if (_preRenderDone)
            {
                builder.OpenComponent<AppIcon>(3);
                builder.AddComponentParameter(4, "Class", "icon");
                builder.AddComponentParameter(5, "Shadow", true);
                builder.CloseComponent();
                builder.AddMarkupContent(6, "\n            ");
                builder.OpenElement(7, "h1");
                builder.AddAttribute(8, "class", "title");
                builder.AddAttribute(9, "b-1gktnjhf7a");
                builder.AddContent(10, AppInfo.Title);
                builder.AddMarkupContent(11, "\n                ");
                builder.OpenElement(12, "span");
                builder.AddAttribute(13, "class", "sub-title");
                builder.AddAttribute(14, "b-1gktnjhf7a");
                builder.AddContent(15, "Version ");
                builder.AddContent(16, AppInfo.Version);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(17, "\n            ");
                builder.OpenComponent<LoadingBar>(18);
                builder.AddComponentParameter(19, "Class", "loading");
                builder.AddComponentParameter(20, "Value", -1);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
    }

    protected override void OnInitialized()
    {
        _timer.Elapsed += OnTimerElapsed;

        // If initialization has already finished, the flag is set directly and the event is never
        // subscribed.
        if (InitializationProvider.AppIsInitialized)
        {
            _initialized = true;
            return;
        }

        InitializationProvider.AppInitialized += OnAppInitialized;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
            return;

        _preRenderDone = true;
        await InvokeAsync(StateHasChanged);

        // The timer starts only after the content has rendered and, with AutoReset false, fires
        // once, 2000 ms later. Example: if initialization finishes 1.2 s after the first render
        // and the timer fires at 2 s, the fade starts at 2 s and the overlay is removed at 2.5 s.
        _timer.Enabled = true;
    }

    private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
    {
        _timerElapsed = true;
        TryFadeOut();
    }

    private void OnAppInitialized(object sender, EventArgs args)
    {
        _initialized = true;
        TryFadeOut();
    }

    private async Task TryFadeOut()
    {
        if (!_initialized || !_timerElapsed)
            return;

        await InvokeAsync(StateHasChanged);

        await Task.Delay(500);
        _visible = false;
        await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        InitializationProvider.AppInitialized -= OnAppInitialized;
        _timer.Dispose();
    }

    [Inject]
    private IInitializationProvider InitializationProvider { get; set; }
    [Inject]
    private IAppInfo AppInfo { get; set; }

    private bool _visible = true;
    private readonly Timer _timer = new()
    {
        AutoReset = false,
        Enabled = false,
        Interval = 2000
    };

    private bool _preRenderDone = false;
    private bool _timerElapsed = false;
    private bool _initialized = false;
}
