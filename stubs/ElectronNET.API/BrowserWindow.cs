// Stand-in for ElectronNET.API's BrowserWindow and WebContents: the browser page shows itself, so they keep only the title.
namespace ElectronNET.API;

/// <summary>A window showing the app.</summary>
public sealed class BrowserWindow
{
    private readonly WindowManager _manager;

    internal BrowserWindow(WindowManager manager, string? title)
    {
        _manager = manager;
        Title = title;
    }

    /// <summary>The window's title.</summary>
    public string? Title { get; private set; }

    /// <summary>The page shown in the window.</summary>
    public WebContents WebContents { get; } = new();

    /// <summary>
    /// Raised when the page can be shown. The stand-in has nothing to load, so it is ready at once:
    /// each handler runs as it subscribes.
    /// </summary>
    public event Action? OnReadyToShow
    {
        add => value?.Invoke();
        remove { }
    }

    /// <summary>Raised after the window has closed.</summary>
    public event Action? OnClosed;

    /// <summary>Shows the window; the browser shows the page, so nothing happens.</summary>
    public void Show() { }

    /// <summary>Maximizes the window; the browser sizes the page, so nothing happens.</summary>
    public void Maximize() { }

    /// <summary>Hides the window; the browser shows the page, so nothing happens.</summary>
    public void Hide() { }

    /// <summary>Focuses the window; the browser owns focus, so nothing happens.</summary>
    public void Focus() { }

    /// <summary>Sets the window's title.</summary>
    public void SetTitle(string title) => Title = title;

    /// <summary>Closes the window.</summary>
    public void Close()
    {
        Console.WriteLine($"Window \"{Title}\" closed.");
        OnClosed?.Invoke();
        _manager.Remove(this);
    }
}

/// <summary>The page of a window.</summary>
public sealed class WebContents
{
    /// <summary>Sets the page's zoom factor; the browser keeps its own zoom, so nothing happens.</summary>
    public void SetZoomFactor(double factor) { }

    /// <summary>Opens the developer tools; the browser opens its own, so nothing happens.</summary>
    public void OpenDevTools() { }
}
