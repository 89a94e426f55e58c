// Stand-in for ElectronNET.API's window manager: a window is a record of an open browser page.
using ElectronNET.API.Entities;

namespace ElectronNET.API;

/// <summary>Creates and lists the app's windows.</summary>
public sealed class WindowManager
{
    private readonly List<BrowserWindow> _windows = [];

    /// <summary>The open windows, oldest first.</summary>
    public IReadOnlyCollection<BrowserWindow> BrowserWindows => _windows;

    /// <summary>Opens a window: prints the address to open it at.</summary>
    public Task<BrowserWindow> CreateWindowAsync(BrowserWindowOptions options)
    {
        var window = new BrowserWindow(this, options.Title);
        _windows.Add(window);
        Console.WriteLine($"Window \"{options.Title}\": open {Electron.Address} in a browser.");
        return Task.FromResult(window);
    }

    internal void Remove(BrowserWindow window)
    {
        _windows.Remove(window);
        if (_windows.Count == 0) Electron.App.OnWindowAllClosed();
    }
}
