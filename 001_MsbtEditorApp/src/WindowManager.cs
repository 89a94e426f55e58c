/*
 * Creates and tracks the application's Electron windows. Init hooks app-level events, sets the
 * menu (a full one on macOS, an empty one elsewhere) and opens the first window. Create queues
 * initialization data with the requested file paths, then opens a hidden window that shows itself
 * once ready. Window handles enter and leave the shared list through Add and Remove, and each call
 * raises HandlesChanged.
 */
using System.IO;
using ElectronNET.API;
using ElectronNET.API.Entities;
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class WindowManager : IWindowManager
{
    private readonly InitializationDataProvider _initializationDataProvider;
    private readonly IFilePathProvider _filePathProvider;
    private readonly IAppInfo _appInfo;
    /// <summary>
    /// Handles exposes this list itself, not a copy, so callers see later additions and removals.
    /// </summary>
    private readonly List<IWindowHandle> _handles;

    /// <summary>
    /// Only increases, giving partitions "msbt-editor-0", "msbt-editor-1" and so on. Each window
    /// therefore gets its own Electron session storage.
    /// </summary>
    private int _sessionCounter;

    public WindowManager(InitializationDataProvider initializationDataProvider, IFilePathProvider filePathProvider, IAppInfo appInfo)
    {
        _initializationDataProvider = initializationDataProvider;
        _filePathProvider = filePathProvider;
        _appInfo = appInfo;
        _handles = new List<IWindowHandle>();
    }

    public IEnumerable<IWindowHandle> Handles => _handles;

    public event EventHandler? HandlesChanged;

    public async Task Create(params IEnumerable<string> paths)
    {
        var fullPaths = new List<string>();
        foreach (var path in paths)
        {
            // Paths that GetFullPath rejects, such as an empty string, are skipped without error.
            try
            {
                fullPaths.Add(Path.GetFullPath(path));
            }
            catch { }
        }
        // Each Create call queues exactly one entry, and it is queued before the window exists,
        // even when there are no paths.
        _initializationDataProvider.Add(new InitializationData
        {
            Paths = [..fullPaths]
        });

        // The window starts hidden and appears only from the OnReadyToShow handler below, so it is
        // not shown before its content is ready.
        var options = new BrowserWindowOptions
        {
            Show = false,
            Width = 1440,
            Height = 900,
            MinWidth = 400,
            MinHeight = 300,
            BackgroundColor = "#252526",
            Title = _appInfo.Title,
            Frame = true,
            HasShadow = true,
            TitleBarStyle = TitleBarStyle.hidden,
            WebPreferences = new WebPreferences
            {
                Partition = $"msbt-editor-{_sessionCounter++}",
                ContextIsolation = true,
                WebSecurity = false,
                DevTools = true,
                Preload = Path.Combine(_filePathProvider.AppRoot, "Electron", "preload.js")
            }
        };
        // The title bar is hidden on every platform. Windows and Linux get overlay controls drawn
        // in these colors instead.
        if (OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
        {
            options.TitleBarOverlay = new TitleBarOverlay
            {
                Height = 30,
                Color = "#323233",
                SymbolColor = "#ccc"
            };
            options.AutoHideMenuBar = true;
        }
        if (OperatingSystem.IsMacOS())
        {
            options.AcceptFirstMouse = true;
        }
        
        var window = await Electron.WindowManager.CreateWindowAsync(options);
        window.OnReadyToShow += () =>
        {
            // The handle count is read when the ready event fires. With no registered handles the
            // window is maximized, and otherwise it is only shown.
            if (_handles.Count > 0)
            {
                window.Show();
                return;
            }
            window.Maximize();
        };
    }

    internal async Task Init()
    {
        if (OperatingSystem.IsMacOS())
        {
            // Each file-open request from macOS opens its own new window for that path.
            Electron.App.OpenFile += async path => await Create(path);
        }

        // Quits when the last window closes, on macOS as well.
        Electron.App.WindowAllClosed += () => { Electron.App.Quit(); };

        var menu = Array.Empty<MenuItem>();
        // On other platforms the empty array is passed, which removes the default application
        // menu.
        if (OperatingSystem.IsMacOS())
        {
            menu =
            [
                new MenuItem
                {
                    Label = _appInfo.Title,
                    Role = MenuRole.appMenu,
                    Submenu = new[]
                    {
                        new MenuItem { Role = MenuRole.about },
                        new MenuItem { Type = MenuType.separator },
                        new MenuItem { Role = MenuRole.services },
                        new MenuItem { Type = MenuType.separator },
                        new MenuItem { Role = MenuRole.hide },
                        new MenuItem { Role = MenuRole.hideOthers },
                        new MenuItem { Role = MenuRole.unhide },
                        new MenuItem { Type = MenuType.separator },
                        new MenuItem { Role = MenuRole.quit }
                    }
                },
                new MenuItem
                {
                    Role = MenuRole.editMenu,
                    Submenu = new[]
                    {
                        new MenuItem { Role = MenuRole.undo },
                        new MenuItem { Role = MenuRole.redo },
                        new MenuItem { Type = MenuType.separator },
                        new MenuItem { Role = MenuRole.cut },
                        new MenuItem { Role = MenuRole.copy },
                        new MenuItem { Role = MenuRole.paste },
                        new MenuItem { Role = MenuRole.pasteAndMatchStyle },
                        new MenuItem { Role = MenuRole.delete },
                        new MenuItem { Role = MenuRole.selectAll }
                    }
                },
                new MenuItem
                {
                    Role = MenuRole.viewMenu,
                    Submenu = new[]
                    {
                        new MenuItem { Role = MenuRole.togglefullscreen },
                    }
                },
                new MenuItem
                {
                    Role = MenuRole.windowMenu,
                    Submenu = new[]
                    {
                        new MenuItem { Role = MenuRole.minimize },
                        new MenuItem { Role = MenuRole.zoom },
                        new MenuItem { Type = MenuType.separator },
                        new MenuItem { Role = MenuRole.front },
                        new MenuItem { Type = MenuType.separator },
                        new MenuItem { Role = MenuRole.close }
                    }
                }
            ];
        }
        Electron.Menu.SetApplicationMenu(menu);

        if (OperatingSystem.IsMacOS())
        {
            Electron.Dock.SetMenu([
                new MenuItem
                {
                    Label = "New Window",
                    Click = async void () =>
                    {
                        try
                        {
                            await Create();
                        }
                        catch { }
                    }
                }
            ]);
        }

        // The first window opens with no file paths.
        await Create();
    }

    internal void Add(IWindowHandle handle)
    {
        _handles.Add(handle);
        HandlesChanged?.Invoke(this, EventArgs.Empty);
    }

    internal void Remove(IWindowHandle handle)
    {
        _handles.Remove(handle);
        HandlesChanged?.Invoke(this, EventArgs.Empty);
    }
}
