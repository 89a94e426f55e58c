// Stand-in for ElectronNET.API's App, Menu and Dock: the lifetime maps to the web host's; menus
// have no native bar to go to, so setting one does nothing.
using ElectronNET.API.Entities;
using Microsoft.Extensions.Hosting;

namespace ElectronNET.API;

/// <summary>The application lifetime.</summary>
public sealed class App
{
    internal IHostApplicationLifetime? Lifetime { get; set; }

    /// <summary>Raised when the system asks to open a file (macOS); the stand-in has no such source.</summary>
    public event Action<string>? OpenFile { add { } remove { } }

    /// <summary>Raised when the last window has closed.</summary>
    public event Action? WindowAllClosed;

    /// <summary>Stops the app.</summary>
    public void Quit() => Lifetime?.StopApplication();

    internal void OnWindowAllClosed() => WindowAllClosed?.Invoke();
}

/// <summary>The application menu.</summary>
public sealed class Menu
{
    /// <summary>Sets the application menu.</summary>
    public void SetApplicationMenu(MenuItem[] items) { }
}

/// <summary>The macOS dock.</summary>
public sealed class Dock
{
    /// <summary>Sets the dock menu.</summary>
    public void SetMenu(MenuItem[] items) { }
}
