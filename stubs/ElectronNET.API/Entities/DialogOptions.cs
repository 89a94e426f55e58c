// Stand-in for ElectronNET.API's file dialog entities.
namespace ElectronNET.API.Entities;

/// <summary>Options of an open dialog.</summary>
public sealed class OpenDialogOptions
{
    public FileFilter[] Filters { get; set; } = [];
    public OpenDialogProperty[] Properties { get; set; } = [OpenDialogProperty.openFile];
}

/// <summary>What an open dialog picks.</summary>
public enum OpenDialogProperty
{
    openFile,
    openDirectory,
    multiSelections
}

/// <summary>Options of a save dialog.</summary>
public sealed class SaveDialogOptions
{
    public string? DefaultPath { get; set; }
}

/// <summary>A named set of file extensions (without dots; "*" for all).</summary>
public sealed class FileFilter
{
    public string? Name { get; set; }
    public string[] Extensions { get; set; } = [];
}
