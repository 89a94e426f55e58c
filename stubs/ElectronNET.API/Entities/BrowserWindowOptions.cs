// Stand-in for ElectronNET.API's window option entities: kept as given, the browser decides the rest.
namespace ElectronNET.API.Entities;

/// <summary>Options of a new window.</summary>
public sealed class BrowserWindowOptions
{
    public bool Show { get; set; } = true;
    public int Width { get; set; }
    public int Height { get; set; }
    public int MinWidth { get; set; }
    public int MinHeight { get; set; }
    public string? BackgroundColor { get; set; }
    public string? Title { get; set; }
    public bool Frame { get; set; } = true;
    public bool HasShadow { get; set; } = true;
    public TitleBarStyle TitleBarStyle { get; set; }
    public TitleBarOverlay? TitleBarOverlay { get; set; }
    public bool AutoHideMenuBar { get; set; }
    public bool AcceptFirstMouse { get; set; }
    public WebPreferences? WebPreferences { get; set; }
}

/// <summary>How the title bar is drawn.</summary>
public enum TitleBarStyle
{
    @default,
    hidden
}

/// <summary>The window controls drawn over the page when the title bar is hidden.</summary>
public sealed class TitleBarOverlay
{
    public int Height { get; set; }
    public string? Color { get; set; }
    public string? SymbolColor { get; set; }
}

/// <summary>Settings of the page in a window.</summary>
public sealed class WebPreferences
{
    public string? Partition { get; set; }
    public bool ContextIsolation { get; set; } = true;
    public bool WebSecurity { get; set; } = true;
    public bool DevTools { get; set; } = true;
    public string? Preload { get; set; }
}
