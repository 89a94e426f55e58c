/*
 * Wraps the newest Electron browser window as an application window handle, registering it with
 * the window manager on construction and removing it on Dispose. Close first asks WindowClosing
 * subscribers whether to veto, and closes the browser window only when none does.
 */
using ElectronNET.API;
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class ElectronWindowHandle : IWindowHandle, IDisposable
{
    private readonly WindowManager _windowManager;
    public string Title { get; private set; } = string.Empty;

    public ElectronWindowHandle(ElectronNET.API.WindowManager electronWindowManager,
        WindowManager windowManager, IAppInfo appInfo)
    {
        // Takes the last window in the list, so the handle must be built right after the window it
        // wraps has been created.
        Window = electronWindowManager.BrowserWindows.LastOrDefault()!;
        Window.OnClosed += OnWindowClosed;
        
        SetTitle($"{appInfo.Title} | v{appInfo.Version}");
        
        _windowManager = windowManager;
        _windowManager.Add(this);
    }
    
    public event IWindowHandle.WindowClosingEventHandler? WindowClosing;
    public event EventHandler? WindowClosed;

    public void SetTitle(string title)
    {
        Window.SetTitle(title);
        Title = title;
    }

    public void Show()
    {
        Window.Show();
    }

    public void Hide()
    {
        Window.Hide();
    }

    public void Focus()
    {
        Window.Focus();
    }

    /// <summary>
    /// A true result from WindowClosing means the close was vetoed: the window stays open and true
    /// is returned so callers such as the update restart can stop.
    /// </summary>
    public async Task<bool> Close()
    {
        var result = await OnWindowClosing();
        if (!result)
        {
            Window.Close();
        }
        return result;
    }

    internal BrowserWindow Window { get; }

    internal Task<bool> OnWindowClosing()
    {
        // Handlers run on a thread-pool thread. With several subscribers only the last one's
        // return value counts, and with none the result is false, which lets the close go ahead.
        return Task.Run(() => WindowClosing?.Invoke(this, EventArgs.Empty) ?? false);
    }
    
    private void OnWindowClosed()
    {
        WindowClosed?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose()
    {
        Window.OnClosed -= OnWindowClosed;
        _windowManager.Remove(this);
    }
}
