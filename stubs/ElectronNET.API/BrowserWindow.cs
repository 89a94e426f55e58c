// Stand-in for ElectronNET.API's BrowserWindow and WebContents: they record what is asked of them.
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

    /// <summary>Whether the window is shown.</summary>
    public bool IsVisible { get; private set; }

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

    /// <summary>Shows the window.</summary>
    public void Show() => IsVisible = true;

    /// <summary>Maximizes and shows the window.</summary>
    public void Maximize() => IsVisible = true;

    /// <summary>Hides the window.</summary>
    public void Hide() => IsVisible = false;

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
    /// <summary>The last zoom factor set.</summary>
    public double ZoomFactor { get; private set; } = 1;

    /// <summary>Whether the developer tools were asked for.</summary>
    public bool DevToolsOpened { get; private set; }

    /// <summary>Sets the page's zoom factor.</summary>
    public void SetZoomFactor(double factor) => ZoomFactor = factor;

    /// <summary>Opens the developer tools.</summary>
    public void OpenDevTools() => DevToolsOpened = true;
}
