namespace MsbtEditor.Core;

/// <summary>
/// The user's file and editor actions, with their dialogs and error messages.
/// </summary>
public interface IAppStateService
{
    /// <summary>
    /// Loads files; without paths the user picks them.
    /// </summary>
    Task LoadFiles(params string[] filePaths);

    /// <summary>
    /// Loads a folder; without a path the user picks it.
    /// </summary>
    Task LoadFolder(string? folderPath = null);

    /// <summary>
    /// Loads files and folders.
    /// </summary>
    Task LoadPaths(string[] paths);

    /// <summary>
    /// Makes the entry's game config current and reloads the open files.
    /// </summary>
    Task<bool> LoadGameConfig(IGameConfigEntry entry);

    /// <summary>
    /// Saves a file.
    /// </summary>
    Task<bool> SaveFile(FileData file);

    /// <summary>
    /// Saves files.
    /// </summary>
    Task<bool> SaveFiles(IEnumerable<FileData> files);

    /// <summary>
    /// Saves every modified file.
    /// </summary>
    Task<bool> SaveAllFiles();

    /// <summary>
    /// Drops a file's unsaved changes after asking.
    /// </summary>
    Task<bool> RevertChanges(FileData file);

    /// <summary>
    /// Renames a file to a name the user enters.
    /// </summary>
    Task<bool> RenameFile(FileData file);

    /// <summary>
    /// Deletes a file after asking.
    /// </summary>
    Task DeleteFile(FileData file);

    /// <summary>
    /// Exports a file decompressed.
    /// </summary>
    Task ExportFile(FileData file);

    /// <summary>
    /// Exports a file as stored.
    /// </summary>
    Task ExportRawFile(FileData file);

    /// <summary>
    /// Exports a file as text.
    /// </summary>
    Task ExportTextFile(FileData file);

    /// <summary>
    /// Exports a container's files decompressed.
    /// </summary>
    Task ExportFolder(ContainerFileData containerFile, bool containerAsFolder = false);

    /// <summary>
    /// Exports a container's files as stored.
    /// </summary>
    Task ExportRawFolder(ContainerFileData containerFile, bool containerAsFolder = false);

    /// <summary>
    /// Exports a container's files as text.
    /// </summary>
    Task ExportTextFolder(ContainerFileData containerFile, bool containerAsFolder = false);

    /// <summary>
    /// Imports a file's content decompressed.
    /// </summary>
    Task ImportFile(FileData file);

    /// <summary>
    /// Imports a file's content as stored.
    /// </summary>
    Task ImportRawFile(FileData file);

    /// <summary>
    /// Imports a file's content from text.
    /// </summary>
    Task ImportTextFile(FileData file);

    /// <summary>
    /// Imports a container's files decompressed.
    /// </summary>
    Task ImportFolder(ContainerFileData containerFile, bool containerAsFolder = false);

    /// <summary>
    /// Imports a container's files as stored.
    /// </summary>
    Task ImportRawFolder(ContainerFileData containerFile, bool containerAsFolder = false);

    /// <summary>
    /// Imports a container's files from text.
    /// </summary>
    Task ImportTextFolder(ContainerFileData containerFile, bool containerAsFolder = false);

    /// <summary>
    /// Opens a file in the active tab group.
    /// </summary>
    Task<bool> LoadEditorData(FileData file, bool asPreview = false);

    /// <summary>
    /// Opens a file in the tab group at the index.
    /// </summary>
    Task<bool> LoadEditorData(FileData file, IEditorTabGroup tabGroup, int index);

    /// <summary>
    /// Opens a file in a new split beside the tab group.
    /// </summary>
    Task<bool> LoadEditorData(FileData file, IEditorTabGroup tabGroup, SplitDirection direction);

    /// <summary>
    /// Opens the entry's game config file.
    /// </summary>
    Task<bool> LoadEditorData(IGameConfigEntry entry);

    /// <summary>
    /// Reloads a tab from its file.
    /// </summary>
    Task<bool> ReloadEditorData(IEditorData tab);

    /// <summary>
    /// Saves a tab to its file.
    /// </summary>
    Task<bool> SaveEditorData(IEditorData tab);

    /// <summary>
    /// Saves tabs to their files.
    /// </summary>
    Task<bool> SaveEditorData(IEnumerable<IEditorData> tabs);

    /// <summary>
    /// Closes a tab, asking about unsaved changes.
    /// </summary>
    Task CloseTab(IEditorData tab, IEditorTabGroup tabGroup);

    /// <summary>
    /// Closes tabs in every group.
    /// </summary>
    Task CloseTabs(IEnumerable<IEditorData> tabs);

    /// <summary>
    /// Closes tabs in one group.
    /// </summary>
    Task CloseTabs(IEnumerable<IEditorData> tabs, IEditorTabGroup tabGroup);

    /// <summary>
    /// Closes a tab group.
    /// </summary>
    Task CloseTabGroup(IEditorTabGroup tabGroup);

    /// <summary>
    /// Closes the tabs of a file.
    /// </summary>
    Task CloseFile(FileData file);

    /// <summary>
    /// Closes all tabs.
    /// </summary>
    Task CloseAllFiles();

    /// <summary>
    /// Removes a file from the file browser.
    /// </summary>
    Task UnloadFile(FileData file);

    /// <summary>
    /// Removes all files from the file browser.
    /// </summary>
    Task UnloadAllFiles();
}
