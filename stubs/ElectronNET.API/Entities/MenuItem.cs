// Stand-in for ElectronNET.API's menu entities: the roles and types the app's menus name.
namespace ElectronNET.API.Entities;

/// <summary>An entry of a menu.</summary>
public sealed class MenuItem
{
    public string? Label { get; set; }
    public MenuRole? Role { get; set; }
    public MenuType? Type { get; set; }
    public MenuItem[]? Submenu { get; set; }
    public Action? Click { get; set; }
}

/// <summary>Kinds of menu entries.</summary>
public enum MenuType
{
    normal,
    separator
}

/// <summary>Built-in menu actions.</summary>
public enum MenuRole
{
    appMenu, about, services, hide, hideOthers, unhide, quit,
    editMenu, undo, redo, cut, copy, paste, pasteAndMatchStyle, delete, selectAll,
    viewMenu, togglefullscreen,
    windowMenu, minimize, zoom, front, close
}
