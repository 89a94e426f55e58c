// Stand-in for ElectronNET.API's Dialog and Shell: dialogs ask on the app's console (one path a
// line, an empty answer cancels); shell calls print what they would open.
using ElectronNET.API.Entities;

namespace ElectronNET.API;

/// <summary>Native file dialogs.</summary>
public sealed class Dialog
{
    private readonly Lock _console = new();

    /// <summary>Asks for files or a folder; returns no paths when cancelled.</summary>
    public Task<string[]> ShowOpenDialogAsync(BrowserWindow browserWindow, OpenDialogOptions options)
    {
        var folder = options.Properties.Contains(OpenDialogProperty.openDirectory);
        var multiple = options.Properties.Contains(OpenDialogProperty.multiSelections);
        var filters = string.Concat(options.Filters.Select(f => $" [{f.Name}: {string.Join(", ", f.Extensions)}]"));
        var ask = folder ? "a folder path" : multiple ? "file paths, one a line, ending with an empty line" : "a file path";
        return Task.Run(() =>
        {
            lock (_console)
            {
                Console.WriteLine($"Open{filters}: enter {ask}; an empty first line cancels.");
                var paths = new List<string>();
                while (Console.ReadLine() is { Length: > 0 } line)
                {
                    paths.Add(line);
                    if (!multiple) break;
                }
                return paths.ToArray();
            }
        });
    }

    /// <summary>Asks for a path to save to; returns an empty string when cancelled.</summary>
    public Task<string> ShowSaveDialogAsync(BrowserWindow browserWindow, SaveDialogOptions options)
    {
        return Task.Run(() =>
        {
            lock (_console)
            {
                Console.WriteLine($"Save: enter the path to save to (suggested: {options.DefaultPath}); an empty line cancels.");
                return Console.ReadLine() ?? string.Empty;
            }
        });
    }
}

/// <summary>Desktop integration.</summary>
public sealed class Shell
{
    /// <summary>Shows a file in its folder.</summary>
    public Task ShowItemInFolderAsync(string fullPath)
    {
        Console.WriteLine($"Show in folder: {fullPath}");
        return Task.CompletedTask;
    }

    /// <summary>Opens a path with the desktop's default app; returns an error message, empty on success.</summary>
    public Task<string> OpenPathAsync(string path)
    {
        Console.WriteLine($"Open path: {path}");
        return Task.FromResult(string.Empty);
    }

    /// <summary>Opens a URL in the default browser; returns an error message, empty on success.</summary>
    public Task<string> OpenExternalAsync(string url)
    {
        Console.WriteLine($"Open URL: {url}");
        return Task.FromResult(string.Empty);
    }
}
