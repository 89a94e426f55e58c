/*
 * Coordinates the editor app's shared state by wrapping the file list, editor tabs, game config,
 * dialogs and status bar behind one set of async commands. The constructor keeps the services it
 * needs later, registers menu builders and settings sections with their providers, subscribes to
 * selection, game-config and window-closing events, and starts loading the initial paths. Each
 * command follows the same pattern: optionally prompt for a path or confirmation, set a status
 * message, run the work under a stopwatch, and turn any exception into an error dialog with a
 * false or early return. Saving goes through SaveFileData, which saves a file's open tabs before
 * the file itself. Dispose removes the four event handlers added in the constructor.
 */
using MsbtEditor.App.Components.Dialogs;
using MsbtEditor.App.Components.Dialogs.GameConfig;
using MsbtEditor.Core;
using MsbtEditor.Editors;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace MsbtEditor.App;

/// <summary>
/// Implements the global app state service that manages the common state of the app.
/// </summary>
internal sealed class AppStateService : IAppStateService, IDisposable
{
    /// <summary>
    /// Stores a callback to convert an editor provider to invoke an editor factory getter method.
    /// </summary>
    private static readonly Func<IEditorProvider, Type, IReadOnlyCollection<IEditorFactory>> FactoryGetter
        = typeof(FileData).GetMethodInvoker<IEditorProvider, IReadOnlyCollection<IEditorFactory>>(
            nameof(IEditorProvider.GetFactories), Array.Empty<IEditorFactory>());

    /// <summary>
    /// Stores the service managing the list of currently opened game files (read-only).
    /// </summary>
    private readonly IFileListService _fileListService;

    /// <summary>
    /// Stores the game file data factory service instance (read-only).
    /// </summary>
    private readonly IFileDataFactory _fileDataFactory;

    /// <summary>
    /// Stores the service to provide the text file editor.
    /// </summary>
    private readonly ITextEditorProvider _textEditorProvider;

    /// <summary>
    /// Stores the game editor service instance (read-only).
    /// </summary>
    private readonly IEditorService _editorService;

    /// <summary>
    /// Stores the game config store instance (read-only).
    /// </summary>
    private readonly IGameConfigStore _gameConfigStore;

    /// <summary>
    /// Stores the game config service instance (read-only).
    /// </summary>
    private readonly IGameConfigService _gameConfigService;

    /// <summary>
    /// Stores the status service instance (read-only).
    /// </summary>
    private readonly IStatusService _statusService;

    /// <summary>
    /// Stores the dialog service instance (read-only).
    /// </summary>
    private readonly IDialogService _dialogService;

    /// <summary>
    /// Stores the game file path provider service instance (read-only).
    /// </summary>
    private readonly IFilePathProvider _filePathProvider;

    /// <summary>
    /// Stores the layout manager service instance (read-only).
    /// </summary>
    private readonly ILayoutManager _layoutManager;

    /// <summary>
    /// Stores the window handle instance (read-only).
    /// </summary>
    private readonly IWindowHandle _windowHandle;

    /// <summary>
    /// Stores the window manager instance (read-only).
    /// </summary>
    private readonly IWindowManager _windowManager;

    /// <summary>
    /// Stores the browser context service instance (read-only).
    /// </summary>
    private readonly IBrowserContextService _browserContextService;

    /// <summary>
    /// Stores the debug settings provider instance (read-only).
    /// </summary>
    private readonly ISettingsProvider<DebugSettings> _debugSettings;

    /// <summary>
    /// Initializes a new instance of the <see cref="AppStateService"/> type.
    /// </summary>
    /// <param name="fileListService">The service managing the list of currently opened game files.</param>
    /// <param name="fileDataFactory">The game file data factory service instance.</param>
    /// <param name="textEditorProvider">The service to provide the text file editor.</param>
    /// <param name="editorService">The game editor service instance.</param>
    /// <param name="gameConfigStore">The game config store instance.</param>
    /// <param name="gameConfigService">The game config service instance.</param>
    /// <param name="statusService">The status service instance.</param>
    /// <param name="dialogService">The dialog service instance.</param>
    /// <param name="initializationDataProvider">The data provider of initialization data.</param>
    /// <param name="filePathProvider">The game file path provider service instance.</param>
    /// <param name="layoutManager">The layout manager service instance.</param>
    /// <param name="windowHandle">The window handle instance.</param>
    /// <param name="windowManager">The window manager instance.</param>
    /// <param name="browserContextService">The browser context service instance.</param>
    /// <param name="headerFileContextActionProvider">The header file context action provider instance.</param>
    /// <param name="headerDataContextActionProvider">The header data context action provider instance.</param>
    /// <param name="headerViewContextActionProvider">The header view context action provider instance.</param>
    /// <param name="fileBrowserContextActionProvider">The file browser context action provider instance.</param>
    /// <param name="editorTabContextActionProvider">The editor tab context action provider instance.</param>
    /// <param name="editorTabGroupContextActionProvider">The editor tab group context action provider instance.</param>
    /// <param name="settingsSectionProvider">The settings section provider instance.</param>
    /// <param name="fileListSettings">The file list settings provider instance.</param>
    /// <param name="updateSettings">The update settings provider instance.</param>
    /// <param name="layoutSettings">The layout settings provider instance.</param>
    /// <param name="debugSettings">The debug settings provider instance.</param>
    /// <param name="logger">The logger instance to use.</param>
    public AppStateService(
        IFileListService fileListService,
        IFileDataFactory fileDataFactory,
        ITextEditorProvider textEditorProvider,
        IEditorService editorService,
        IGameConfigStore gameConfigStore,
        IGameConfigService gameConfigService,
        IStatusService statusService,
        IDialogService dialogService,
        IFilePathProvider filePathProvider,
        ILayoutManager layoutManager,
        IWindowHandle windowHandle,
        IWindowManager windowManager,
        IBrowserContextService browserContextService,
        IInitializationDataProvider initializationDataProvider,
        IHeaderFileContextActionProvider headerFileContextActionProvider,
        IHeaderDataContextActionProvider headerDataContextActionProvider,
        IHeaderViewContextActionProvider headerViewContextActionProvider,
        IFileBrowserContextActionProvider fileBrowserContextActionProvider,
        IEditorTabContextActionProvider editorTabContextActionProvider,
        IEditorTabGroupContextActionProvider editorTabGroupContextActionProvider,
        ISettingsSectionProvider settingsSectionProvider,
        ISettingsProvider<FileListSettings> fileListSettings,
        ISettingsProvider<UpdateSettings> updateSettings,
        ISettingsProvider<LayoutSettings> layoutSettings,
        ISettingsProvider<DebugSettings> debugSettings,
        ILogger<AppStateService> logger)
    {
        // Fourteen constructor arguments are kept in fields; the initialization data and the six
        // context-action providers are used here and then dropped, while the file-list, update and
        // layout settings providers and the logger live on only inside the settings-section
        // closures built below.
        _fileListService = fileListService;
        _textEditorProvider = textEditorProvider;
        _editorService = editorService;
        _gameConfigStore = gameConfigStore;
        _gameConfigService = gameConfigService;
        _statusService = statusService;
        _dialogService = dialogService;
        _fileDataFactory = fileDataFactory;
        _filePathProvider = filePathProvider;
        _layoutManager = layoutManager;
        _windowHandle = windowHandle;
        _windowManager = windowManager;
        _browserContextService = browserContextService;
        _debugSettings = debugSettings;

        // Register file header context actions
        headerFileContextActionProvider.Add(this.BuildDefaultHeaderFileActions);

        // Register data header context actions
        headerDataContextActionProvider.Add(this.BuildDefaultHeaderDataActions);

        // Register view header context actions
        headerViewContextActionProvider.Add(this.BuildDefaultHeaderViewActions);

        // Register file browser context actions
        fileBrowserContextActionProvider.Add(this.BuildDefaultFileBrowserActions);

        // Register editor tab context actions
        editorTabContextActionProvider.Add(this.BuildDefaultEditorTabActions);

        // Register editor tab group context actions
        editorTabGroupContextActionProvider.Add(this.BuildDefaultEditorTabGroupActions);

        // Register app settings sections
        settingsSectionProvider.Add("File Browser", AppStateService.BuildFileListSettingsSection(fileListSettings, logger));
        // Each section's entry list is built once, here; its GetValue and SetValue closures keep
        // the settings provider and logger passed in, so later edits in the settings dialog go
        // through those captured instances rather than through a field.
        settingsSectionProvider.Add("Updates", AppStateService.BuildUpdateSettingsSection(updateSettings, logger));
        settingsSectionProvider.Add("Layout", AppStateService.BuildLayoutSettingsSection(layoutSettings, logger));

        // Register file list events
        _fileListService.SelectionChanged += this.OnFileListSelectionChanged;

        // Register game config events
        _gameConfigService.CurrentConfigChanged += this.OnGameConfigChanged;
        // The changed event reloads open editor tabs, while the reload-required event runs
        // LoadGameConfig, which can prompt the user to save modified files first; Dispose removes
        // these handlers together with the selection and window-closing handlers.
        _gameConfigService.ReloadRequired += this.OnGameConfigReloadRequired;

        // Register window events
        _windowHandle.WindowClosing += this.OnWindowClosing;

        // Apply initialization data
        this.LoadPaths(initializationDataProvider.Get().Paths);
    }

    /// <inheritdoc/>
    public async Task LoadFiles(params string[] filePaths)
    {
        // An empty argument list means the user picks files in a dialog; a cancelled dialog yields
        // null, which becomes an empty array so the second length check returns before the status
        // bar is touched.
        if (filePaths.Length == 0)
        {
            // Prompt user to select files
            string[]? selected = await _dialogService.ShowOpenFileDialog();
            filePaths = selected ?? Array.Empty<string>();
        }

        if (filePaths.Length == 0)
        {
            return;
        }

        // The status message is only set once there is at least one path to try.
        _statusService.Set("Loading files...");

        Stopwatch sw = Stopwatch.StartNew();
        // Holds every FileData created so far, so the same list feeds the file list insertion and
        // the disposal on failure.
        List<FileData> files = new();

        // Load selected files
        foreach (string path in filePaths)
        {
            // Paths that are not existing files, directories included, are skipped without any
            // error and do not count towards the status message.
            if (File.Exists(path))
            {
                // The first path that fails aborts the whole call: files already created in this
                // loop are disposed and nothing is added to the list. Example: for paths a, b, c
                // where b throws, a is disposed, c is never tried and the list is unchanged.
                try
                {
                    FileStorageProvider provider = new(path);
                    // The factory turns the storage provider for this path into the FileData that
                    // is offered to the list.
                    files.Add(_fileDataFactory.Create(provider));
                }
                catch (Exception ex)
                {
                    _statusService.Set("Failed to load file");
                    // The error dialog is awaited before the cleanup loop, so the files created so
                    // far are disposed only after the user dismisses it.
                    await _dialogService.ShowMessageDialog($"Failed to load \"{path}\": {ex.Message}", StatusType.Error, true);
                    foreach (FileData file in files)
                    {
                        file.Dispose();
                    }
                    return;
                }
            }
        }

        // Add opened files to file list
        int addedFiles = _fileListService.AddRange(files);

        // AddRange reports how many files it accepted, which may be fewer than were passed; the
        // loop asks the list which files it now holds, selects the first accepted one in path
        // order and disposes the rest.
        bool isFirstAdded = false;
        foreach (FileData file in files)
        {
            // Example: for files x, y, z where AddRange accepts y and z and returns 2, x is
            // disposed, y becomes the selection, z stays unselected and the status reads "Loaded 2
            // files".
            if (_fileListService.Contains(file))
            {
                if (!isFirstAdded)
                {
                    _fileListService.Select(file);
                    isFirstAdded = true;
                }
            }
            else
            {
                file.Dispose();
            }
        }

        sw.Stop();
        // The plural "s" is dropped only when exactly one file was added, so zero reads "Loaded 0
        // files"; the elapsed seconds use two decimals, so 1.234 s shows as "1.23s".
        _statusService.Set($"Loaded {addedFiles} file{(addedFiles == 1 ? "" : "s")} in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task LoadFolder(string? folderPath = null)
    {
        // Prompt user to select folder
        if (folderPath == null)
        {
            // The folder dialog appears only when no path was passed; an empty result or a path
            // that is not an existing directory ends the call without a status message.
            folderPath = await _dialogService.ShowOpenFolderDialog();
        }

        // Stop if folder was not selected
        if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
        {
            return;
        }

        _statusService.Set("Loading folder...");

        Stopwatch sw = Stopwatch.StartNew();
        // Declared outside the try so the catch can still remove and dispose a folder object that
        // was created before the failure.
        FolderFileData? file = null;

        // Load selected files
        try
        {
            // The folder object is offered to the list before Init, so it appears in the browser
            // while its content is still being initialized; a folder the list rejects is disposed
            // and the timing message is still shown.
            file = new FolderFileData(_fileDataFactory, _filePathProvider, folderPath);
            if (_fileListService.Add(file))
            {
                // An exception from Init lands in the catch below, which takes the folder out of
                // the list again.
                await file.Init();
            }
            else
            {
                file.Dispose();
            }
        }
        catch (Exception ex)
        {
            _statusService.Set("Failed to load folder");
            await _dialogService.ShowMessageDialog($"Failed to load \"{folderPath}\": {ex.Message}", StatusType.Error, true);
            // file is still null here when the FolderFileData constructor itself threw. A folder
            // the list accepted leaves it again.
            if (file != null && _fileListService.Contains(file))
                _fileListService.Remove(file);
            file?.Dispose();
            return;
        }

        sw.Stop();
        // The success message does not say how many entries the folder contained, only how long
        // the load took.
        _statusService.Set($"Loaded folder content in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task LoadPaths(string[] paths)
    {
        // The constructor calls this with the initialization paths without awaiting, so everything
        // up to the first folder Init that does not complete at once runs during construction.
        // Unlike LoadFiles, an empty array returns at once and never opens a file dialog.
        if (paths.Length == 0)
        {
            return;
        }

        _statusService.Set("Loading files...");

        Stopwatch sw = Stopwatch.StartNew();
        List<FolderFileData> folders = new();
        List<FileData> files = new();
        // Unlike LoadFiles, one failing path does not abort the batch: its message is collected
        // here, the path is skipped with continue, and the remaining paths are still opened.
        List<string> errors = new();

        // Open given paths
        foreach (string path in paths)
        {
            // Each path is tested as a file first, then as a directory; a path that is neither is
            // ignored without an error message.
            if (File.Exists(path))
            {
                try
                {
                    FileStorageProvider provider = new(path);
                    files.Add(_fileDataFactory.Create(provider));
                }
                catch (Exception ex)
                {
                    errors.Add($"Failed to load \"{path}\": {ex.Message}");
                    continue;
                }
            }
            else if (Directory.Exists(path))
            {
                try
                {
                    // Folder objects are only constructed here; their Init waits until the list
                    // has accepted them, so rejected folders are never initialized.
                    folders.Add(new(_fileDataFactory, _filePathProvider, path));
                }
                catch (Exception ex)
                {
                    errors.Add($"Failed to load \"{path}\": {ex.Message}");
                    continue;
                }
            }
        }

        // More than three failures collapse into one summary dialog, three or fewer get one dialog
        // each. Example: four failures show one "Several files or folders" dialog, three show
        // three dialogs. These dialog tasks are not awaited, so loading carries on while they are
        // visible.
        if (errors.Count > 3)
        {
            _dialogService.ShowMessageDialog($"Several files or folders have failed to load.", StatusType.Error, true);
        }
        else
        {
            foreach (string error in errors)
            {
                _dialogService.ShowMessageDialog(error, StatusType.Error, true);
            }
        }

        // Add opened folders to file list
        int addedFolders = _fileListService.AddRange(folders);
        // Folders are handed to the list before files; each AddRange result feeds the counts used
        // in the status message.
        int addedFiles = _fileListService.AddRange(files);

        // As in LoadFiles, the first accepted file becomes the selection and rejected files are
        // disposed; folders are never selected by this method.
        bool isFirstAdded = false;
        foreach (FileData file in files)
        {
            if (_fileListService.Contains(file))
            {
                if (!isFirstAdded)
                {
                    _fileListService.Select(file);
                    isFirstAdded = true;
                }
            }
            else
            {
                file.Dispose();
            }
        }

        // Accepted folders are initialized one after another after every file is already in the
        // list, and folders the list rejected are disposed without Init.
        foreach (FolderFileData folder in folders)
        {
            if (_fileListService.Contains(folder))
            {
                await folder.Init();
            }
            else
            {
                folder.Dispose();
            }
        }

        sw.Stop();

        // The message depends on which counts are zero. Example: 2 files and 1 folder read "Loaded
        // 2 files and 1 folder in 0.45s"; nothing added clears the status to an empty string.
        if (addedFolders == 0 && addedFiles == 0)
        {
            _statusService.Set(string.Empty);
        }
        else if (addedFolders == 0)
        {
            _statusService.Set($"Loaded {addedFiles} file{(addedFiles == 1 ? "" : "s")} in {sw.Elapsed.TotalSeconds:F2}s");
        }
        else if (addedFiles == 0)
        {
            _statusService.Set($"Loaded {addedFolders} folder{(addedFolders == 1 ? "" : "s")} in {sw.Elapsed.TotalSeconds:F2}s");
        }
        else
        {
            _statusService.Set($"Loaded {addedFiles} file{(addedFiles == 1 ? "" : "s")} and {addedFolders} folder{(addedFolders == 1 ? "" : "s")} in {sw.Elapsed.TotalSeconds:F2}s");
        }
    }

    /// <inheritdoc/>
    public async Task<bool> LoadGameConfig(IGameConfigEntry entry)
    {
        // Check if text files have unsaved changes
        FileData[] unsavedTextFiles = this._fileListService.Files.Where(file => file.IsModified).ToArray();
        // Any modified file in the list triggers the prompt. Yes saves them through SaveFiles,
        // which can itself ask about unsaved tabs when one of them is the current config; a failed
        // save cancels the reload.
        if (unsavedTextFiles.Length > 0)
        {
            DialogButtons result = await this._dialogService.ShowMessageDialog(
                "You have unsaved changes. Save files before reloading Game Config?",
                StatusType.Warning, DialogButtons.YesNoCancel, true);

            // There is no No case, so No and any other result fall through and the config is
            // loaded with the modified files left unsaved.
            switch (result)
            {
                case DialogButtons.Yes:
                    if (!await this.SaveFiles(unsavedTextFiles))
                    {
                        return false;
                    }
                    break;
                case DialogButtons.Cancel:
                    return false;
            }
        }

        try
        {
            // Success returns true; a load exception is shown with the entry's Id and reported as
            // false, so callers such as the reload-required handler see the failure without an
            // exception.
            await this._gameConfigService.Load(entry);
            return true;
        }
        catch (Exception ex)
        {
            await this._dialogService.ShowMessageDialog($"Failed to reload Game Config \"{entry.Id}\": {ex.Message}", StatusType.Error, true);
            return false;
        }
    }

    /// <inheritdoc/>
    public async Task<bool> SaveFile(FileData file)
    {
        // An unmodified file counts as already saved: true is returned without a prompt or status
        // change.
        if (!file.IsModified)
        {
            return true;
        }

        // Stays null until it is known where timing starts: if the user chooses to save tabs, the
        // clock starts before that so the reported time includes it; otherwise the ??= below
        // starts it just before the file save.
        Stopwatch? sw = null;

        // Ask whether or not to save text files if Game Config needs to be updated
        if (this.IsCurrentConfig(file))
        {
            // Only reached when the file is the current config; the tabs returned for true are
            // treated as unsaved, and any of them triggers one prompt before the config is
            // written.
            IReadOnlyCollection<IEditorData> unsavedTabs = this._editorService.GetAllUniqueTabs(true);
            if (unsavedTabs.Count > 0)
            {
                DialogButtons result = await _dialogService.ShowMessageDialog(
                    "You have unsaved changes. Save files before updating Game Config?",
                    StatusType.Warning, DialogButtons.YesNoCancel, true);

                // No writes the config without the tab changes, Cancel aborts with false, Yes
                // saves every such tab first and aborts if one fails; any other result falls
                // through like No.
                switch (result)
                {
                    case DialogButtons.No:
                        break;
                    case DialogButtons.Cancel:
                        return false;
                    case DialogButtons.Yes:
                        sw = Stopwatch.StartNew();
                        if (!await this.SaveEditorData(unsavedTabs))
                        {
                            return false;
                        }
                        break;
                }
            }
        }

        // The word only shapes the progress and failure messages; the success message below says
        // "File saved" for folders as well.
        string type = file is FolderFileData ? "folder content" : "file";

        _statusService.Set($"Saving {type}...");

        sw ??= Stopwatch.StartNew();

        try
        {
            // SaveFileData saves the file's open tabs before the file itself, so a failure in
            // either lands in this catch.
            await this.SaveFileData(file);
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to save {type}");
            await _dialogService.ShowMessageDialog($"Failed to save \"{file.Name}\": {ex.Message}", StatusType.Error, true);
            return false;
        }

        sw.Stop();
        _statusService.Set($"File saved in {sw.Elapsed.TotalSeconds:F2}s");
        return true;
    }

    /// <inheritdoc/>
    public async Task<bool> SaveFiles(IEnumerable<FileData> files)
    {
        // Only modified files are saved; an empty result counts as success with no prompt and no
        // status message.
        FileData[] filesToSave = files.Where(file => file.IsModified).ToArray();
        if (filesToSave.Length == 0)
        {
            return true;
        }

        Stopwatch? sw = null;

        // Ask whether or not to save text files if Game Config needs to be updated
        if (filesToSave.Any(IsCurrentConfig))
        {
            IReadOnlyCollection<IEditorData> unsavedTabs = this._editorService.GetAllUniqueTabs(true);
            if (unsavedTabs.Count > 0)
            {
                DialogButtons result = await _dialogService.ShowMessageDialog(
                    "You have unsaved changes. Save files before updating Game Config?",
                    StatusType.Warning, DialogButtons.YesNoCancel, true);

                switch (result)
                {
                    case DialogButtons.No:
                        break;
                    case DialogButtons.Cancel:
                        return false;
                    case DialogButtons.Yes:
                        sw = Stopwatch.StartNew();
                        if (!await this.SaveEditorData(unsavedTabs))
                        {
                            return false;
                        }
                        break;
                }
            }
        }

        _statusService.Set($"Saving files...");

        sw ??= Stopwatch.StartNew();

        // Files are saved in order and the first failure stops the rest. Example: for a, b, c
        // where b throws, a stays saved, c is not attempted and false is returned.
        foreach (FileData file in filesToSave)
        {
            try
            {
                await this.SaveFileData(file);
            }
            catch (Exception ex)
            {
                _statusService.Set($"Failed to save file");
                await _dialogService.ShowMessageDialog($"Failed to save \"{file.Name}\": {ex.Message}", StatusType.Error, true);
                return false;
            }
        }

        sw.Stop();
        _statusService.Set($"Files saved in {sw.Elapsed.TotalSeconds:F2}s");
        return true;
    }

    /// <inheritdoc/>
    public async Task<bool> SaveAllFiles()
    {
        // Nothing is filtered by IsModified and nothing is confirmed here; every file in the list
        // goes through SaveFileData.
        _statusService.Set($"Saving files...");

        Stopwatch sw = Stopwatch.StartNew();

        try
        {
            // Save opened text file content
            foreach (IEditorData tab in this._editorService.GetAllUniqueTabs(true))
            {
                // Tabs whose file is a GameConfigFileData are saved through that file first, so
                // the config is written before any file in the list.
                if (tab.File is GameConfigFileData file)
                {
                    await this.SaveFileData(file);
                }
            }

            // One try covers both loops, so the first exception from a config or a list file stops
            // every remaining save and only a generic message names the error.
            foreach (FileData file in this._fileListService.Files)
            {
                await this.SaveFileData(file);
            }
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to save file");
            await _dialogService.ShowMessageDialog($"Failed to save a file: {ex.Message}", StatusType.Error, true);
            return false;
        }

        sw.Stop();
        _statusService.Set($"Files saved in {sw.Elapsed.TotalSeconds:F2}s");
        return true;
    }

    /// <inheritdoc/>
    public async Task<bool> RevertChanges(FileData file)
    {
        // An unmodified file has nothing to revert and counts as success without a prompt.
        if (!file.IsModified)
        {
            return true;
        }

        // Ask whether to revert the changes
        bool result = await _dialogService.ShowMessageDialog(
            $"Are you sure you want to revert changes on \"{file.Name}\"?",
            DialogButtons.OkCancel, true) == DialogButtons.Ok;
        // Any dialog result other than Ok returns false and leaves the file untouched.
        if (!result)
        {
            return false;
        }

        _statusService.Set($"Reverting changes on \"{file.Name}\"...");

        Stopwatch sw = Stopwatch.StartNew();

        try
        {
            // Reload opened text files
            foreach (IEditorData tab in _editorService.GetAllUniqueTabs(file, false))
            {
                // Tabs of this file are reloaded before the container itself is reloaded, so their
                // editors read the file's state again.
                await tab.Reload();
            }

            // Reload virtually opened and prior known opened archive entires
            if (file is ContainerFileData containerFile)
            {
                // Entries that have an open tab are collected before Reload, because after it
                // those FileData objects are the ones whose editors must be closed.
                IReadOnlyCollection<IEditorData> activeTabs = _editorService.GetAllUniqueTabs(false);
                IEnumerable<FileData> oldEditorFiles = containerFile.FindAll(f => activeTabs.Any(tab => tab.File == f));

                // Reload rebuilds the container's entries; the collected entries from before this
                // call are what the loop below closes editors for.
                await containerFile.Reload();

                // Close editors with invalidated file references
                foreach (FileData oldEditorFile in oldEditorFiles)
                {
                    // Goes straight to the editor service, so these editors close without the save
                    // prompt that this class's CloseFile shows.
                    await _editorService.CloseFile(oldEditorFile);
                }

                // Reselect selected file if needed
                FileData? fileToSelect = _fileListService.SelectedFile;
                if (fileToSelect != null)
                {
                    // The selection is matched again by file path, because after the reload the
                    // selected object may no longer belong to the container. reloadedFile is null when no
                    // entry has the old path, and that null is passed on to Select.
                    string oldFilePath = fileToSelect.GetFilePath();
                    // A selection outside this container is looked up here too, so it is also
                    // replaced by the result of this search.
                    FileData? reloadedFile = containerFile.Find(f => f.GetFilePath().Equals(oldFilePath));

                    _fileListService.Select(reloadedFile);
                }
            }
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to revert changes");
            await _dialogService.ShowMessageDialog($"Failed to revert changes on \"{file.Name}\": {ex.Message}", StatusType.Error, true);
            return false;
        }

        sw.Stop();
        // The timing covers the tab reloads, the container reload and the editor closing together.
        _statusService.Set($"Changes reverted in {sw.Elapsed.TotalSeconds:F2}s");
        return true;
    }

    /// <inheritdoc/>
    public async Task<bool> RenameFile(FileData file)
    {
        // A top-level file has no parent and may be renamed; only a read-only parent blocks the
        // rename, and that returns false without any message.
        if (file.Parent?.IsReadOnly == true)
        {
            // Prohibit renaming of files in read-only parents
            return false;
        }

        // Show the rename dialog
        string? result = await _dialogService.ShowTextInputDialog("Choose a new name for the file:", file.Name);
        // A cancelled or empty input returns false; an unchanged name is still passed to Rename.
        if (string.IsNullOrEmpty(result))
        {
            return false;
        }

        // Rename the file
        try
        {
            await file.Rename(result);
            // The list is refreshed only after a successful rename so the browser shows the new
            // name.
            this._fileListService.Refresh();
        }
        catch (Exception ex)
        {
            // The message calls a FolderFileData a folder and anything else a file; the dialog
            // then shows the name held by the file.
            _statusService.Set($"Failed to rename {(file is FolderFileData ? "folder" : "file")}");
            await _dialogService.ShowMessageDialog($"Failed to rename \"{file.Name}\": {ex.Message}", StatusType.Error, true);
            return false;
        }

        return true;
    }

    /// <inheritdoc/>
    public async Task DeleteFile(FileData file)
    {
        // Virtual files are refused silently, without a dialog or status change.
        if (file.IsVirtual)
        {
            // Prohibit deletion of virtual files
            return;
        }

        // Ask whether to delete the file
        bool result = await _dialogService.ShowMessageDialog(
            $"Are you sure you want to delete \"{file.Name}\"? This action cannot be undone.",
            StatusType.Warning, DialogButtons.YesNo, true) == DialogButtons.Yes;
        if (!result)
        {
            return;
        }

        // Delete file
        try
        {
            // Editors for the file are closed only after Delete returns without an exception; a
            // failed delete leaves its tabs open.
            await file.Delete();
        }
        catch (Exception ex)
        {
            await _dialogService.ShowMessageDialog($"Failed to delete \"{file.Name}\": {ex.Message}", StatusType.Error, true);
            return;
        }

        // Close editors of the file
        await _editorService.CloseFile(file);
    }

    /// <inheritdoc/>
    public async Task ExportFile(FileData file)
    {
        // A folder is routed to ExportFolder with containerAsFolder left at false, so the
        // container-as-folder mode used by the browser's content actions is not applied here.
        if (file is FolderFileData folder)
        {
            await this.ExportFolder(folder);
            return;
        }

        // Prompt user to select files
        string? path = await _dialogService.ShowSaveFileDialog(file.Name);
        // A cancelled save dialog returns before the status bar changes.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        _statusService.Set($"Exporting file...");

        Stopwatch sw = Stopwatch.StartNew();
        try
        {
            // File.Create creates or truncates the target, and the await using closes the stream
            // before the success message; passing false to Read is what separates this method from
            // ExportRawFile, which the browser menu labels as the plain export while this one is
            // the decompressed one.
            await using FileStream writeStream = File.Create(path);
            await file.Read(writeStream, false);
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to export file");
            await _dialogService.ShowMessageDialog($"Failed to export \"{file.Name}\": {ex.Message}", StatusType.Error, true);
            return;
        }
        // The elapsed time includes writing the whole file to disk.
        sw.Stop();
        _statusService.Set($"File exported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task ExportRawFile(FileData file)
    {
        // Mirrors ExportFile step for step, except that folders go to ExportRawFolder and Read
        // below receives true.
        if (file is FolderFileData folder)
        {
            await this.ExportRawFolder(folder);
            return;
        }

        // Prompt user to select the target file
        string? path = await _dialogService.ShowSaveFileDialog(file.Name);
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        _statusService.Set($"Exporting file...");

        Stopwatch sw = Stopwatch.StartNew();
        try
        {
            await using FileStream writeStream = File.Create(path);
            // The true flag is the only difference from ExportFile's stream copy.
            await file.Read(writeStream, true);
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to export file");
            await _dialogService.ShowMessageDialog($"Failed to export \"{file.Name}\": {ex.Message}", StatusType.Error, true);
            return;
        }
        sw.Stop();
        _statusService.Set($"File exported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task ExportTextFile(FileData file)
    {
        if (file is FolderFileData folder)
        {
            await this.ExportTextFolder(folder);
            return;
        }

        // The first factory the text provider offers for the file's runtime type is used; with
        // none, the call returns before any dialog appears.
        IEditorFactory? factory = FactoryGetter.Invoke(_textEditorProvider, file.GetType()).FirstOrDefault();
        if (factory == null)
        {
            return;
        }

        // Prompt user to select files
        string? path = await _dialogService.ShowSaveFileDialog(file.Name + ".txt");
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        _statusService.Set($"Exporting file...");

        Stopwatch sw = Stopwatch.StartNew();
        // The factory's editor is used as ITextEditorData to produce the text; it exists only for
        // this export and is not loaded into any tab group.
        IEditorData tab = await factory.CreateEditor(file);
        ITextEditorData data = (ITextEditorData)tab;
        try
        {
            try
            {
                string content = await data.ExportText();
                // Passing Encoding.UTF8 makes File.WriteAllTextAsync start the file with a UTF-8
                // byte order mark.
                await File.WriteAllTextAsync(path, content, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                _statusService.Set($"Failed to export file");
                await _dialogService.ShowMessageDialog($"Failed to export \"{file.Name}\": {ex.Message}", StatusType.Error, true);
                return;
            }
        }
        finally
        {
            // The finally disposes the temporary editor on success and also after the early return
            // in the catch.
            await data.DisposeAsync();
        }
        sw.Stop();
        _statusService.Set($"File exported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task ExportFolder(ContainerFileData containerFile, bool containerAsFolder = false)
    {
        // Prompt user to select folder
        string? directory = await _dialogService.ShowOpenFolderDialog();
        // A cancelled folder dialog returns before any status change.
        if (string.IsNullOrEmpty(directory))
        {
            return;
        }

        // Used in progress, failure and success messages: "folder" for FolderFileData, "file
        // content" for other containers.
        string type = containerFile is FolderFileData ? "folder" : "file content";

        _statusService.Set($"Exporting {type}...");

        Stopwatch sw = Stopwatch.StartNew();
        try
        {
            // InitAll runs before the map is built so that the children it relies on are loaded.
            await containerFile.InitAll();
            string containerPath = containerFile.GetFilePath();

            // Only the map's FileData values are used; each target path comes from the file's path
            // relative to the container's path. Example: container path "root/pack", file path
            // "root/pack/text/a.bin" and chosen directory "out" give "text/a.bin" and the target
            // "out/text/a.bin".
            IDictionary<string, FileData> map = FolderBuilder.BuildMap(containerFile.Children, containerAsFolder);
            foreach ((string _, FileData file) in map)
            {
                string relativePath = Path.GetRelativePath(containerPath, file.GetFilePath());
                string targetPath = Path.Combine(directory, relativePath);
                string? targetDirectory = Path.GetDirectoryName(targetPath);

                try
                {
                    // Path.GetDirectoryName returns null for a root path, so the check avoids
                    // passing null or empty to CreateDirectory, which returns without error for an
                    // existing directory.
                    if (!string.IsNullOrEmpty(targetDirectory))
                    {
                        Directory.CreateDirectory(targetDirectory);
                    }

                    await using FileStream writeStream = File.Create(targetPath);
                    // False here matches ExportFile's stream copy; files already written before a
                    // later failure stay on disk.
                    await file.Read(writeStream, false);
                }
                catch (Exception ex)
                {
                    // The first file that fails ends the export; the dialog names that file rather
                    // than the container.
                    _statusService.Set($"Failed to export {type}");
                    await _dialogService.ShowMessageDialog($"Failed to export \"{file.Name}\": {ex.Message}", StatusType.Error, true);
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            // The outer catch covers InitAll, the container path and the map building, and names
            // the container in its message.
            _statusService.Set($"Failed to export {type}");
            await _dialogService.ShowMessageDialog($"Failed to export \"{containerFile.Name}\": {ex.Message}", StatusType.Error, true);
            return;
        }

        sw.Stop();
        // The success message starts with the capitalized type word, so it reads as "Folder" or
        // "File content".
        _statusService.Set($"{type.Capitalize()} exported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task ExportRawFolder(ContainerFileData containerFile, bool containerAsFolder = false)
    {
        // Prompt user to select folder
        string? directory = await _dialogService.ShowOpenFolderDialog();
        // Identical to ExportFolder except that each entry is copied with Read's flag set to true.
        if (string.IsNullOrEmpty(directory))
        {
            return;
        }

        string type = containerFile is FolderFileData ? "folder" : "file content";

        _statusService.Set($"Exporting {type}...");

        Stopwatch sw = Stopwatch.StartNew();
        try
        {
            await containerFile.InitAll();
            string containerPath = containerFile.GetFilePath();

            IDictionary<string, FileData> map = FolderBuilder.BuildMap(containerFile.Children, containerAsFolder);
            foreach ((string _, FileData file) in map)
            {
                string relativePath = Path.GetRelativePath(containerPath, file.GetFilePath());
                string targetPath = Path.Combine(directory, relativePath);
                string? targetDirectory = Path.GetDirectoryName(targetPath);

                try
                {
                    if (!string.IsNullOrEmpty(targetDirectory))
                    {
                        Directory.CreateDirectory(targetDirectory);
                    }

                    await using FileStream writeStream = File.Create(targetPath);
                    // The true flag mirrors ExportRawFile for every entry of the map.
                    await file.Read(writeStream, true);
                }
                catch (Exception ex)
                {
                    _statusService.Set($"Failed to export {type}");
                    await _dialogService.ShowMessageDialog($"Failed to export \"{file.Name}\": {ex.Message}", StatusType.Error, true);
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to export {type}");
            await _dialogService.ShowMessageDialog($"Failed to export \"{containerFile.Name}\": {ex.Message}", StatusType.Error, true);
            return;
        }

        sw.Stop();
        _statusService.Set($"{type.Capitalize()} exported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task ExportTextFolder(ContainerFileData containerFile, bool containerAsFolder = false)
    {
        // Prompt user to select folder
        string? directory = await _dialogService.ShowOpenFolderDialog();
        // Same folder prompt and early return as the other folder exports.
        if (string.IsNullOrEmpty(directory))
        {
            return;
        }

        string type = containerFile is FolderFileData ? "folder" : "file content";

        _statusService.Set($"Exporting {type}...");

        Stopwatch sw = Stopwatch.StartNew();
        try
        {
            // Each export path initializes all children before mapping them.
            await containerFile.InitAll();
            string containerPath = containerFile.GetFilePath();

            IDictionary<string, FileData> map = FolderBuilder.BuildMap(containerFile.Children, containerAsFolder);
            foreach ((string _, FileData file) in map)
            {
                // Entries without a text factory are skipped without a message, so the exported
                // folder can hold fewer files than the map.
                IEditorFactory? factory = FactoryGetter.Invoke(_textEditorProvider, file.GetType()).FirstOrDefault();
                if (factory == null)
                {
                    continue;
                }

                // ".txt" is appended to the relative path, so "text/a.bin" becomes
                // "text/a.bin.txt"; ImportTextFolder matches on the same suffix.
                string relativePath = Path.GetRelativePath(containerPath, file.GetFilePath()) + ".txt";
                string targetPath = Path.Combine(directory, relativePath);
                string? targetDirectory = Path.GetDirectoryName(targetPath);

                // One temporary editor is created per entry and disposed in the finally, whether
                // the write succeeds or the early return runs.
                IEditorData tab = await factory.CreateEditor(file);
                ITextEditorData data = (ITextEditorData)tab;
                try
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(targetDirectory))
                        {
                            Directory.CreateDirectory(targetDirectory);
                        }

                        string content = await data.ExportText();
                        // The same UTF-8 encoding as ExportTextFile is used, so a byte order mark
                        // starts each file.
                        await File.WriteAllTextAsync(targetPath, content, Encoding.UTF8);
                    }
                    catch (Exception ex)
                    {
                        _statusService.Set($"Failed to export {type}");
                        await _dialogService.ShowMessageDialog($"Failed to export \"{file.Name}\": {ex.Message}", StatusType.Error, true);
                        return;
                    }
                }
                finally
                {
                    await data.DisposeAsync();
                }
            }
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to export {type}");
            await _dialogService.ShowMessageDialog($"Failed to export \"{containerFile.Name}\": {ex.Message}", StatusType.Error, true);
            return;
        }

        sw.Stop();
        // The elapsed time covers creating and disposing a temporary editor for every exported
        // entry.
        _statusService.Set($"{type.Capitalize()} exported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task ImportFile(FileData file)
    {
        // A folder goes to ImportFolder with containerAsFolder left at false.
        if (file is FolderFileData folder)
        {
            await this.ImportFolder(folder);
            return;
        }

        // Prompt user to select file
        string? path = (await _dialogService.ShowOpenFileDialog(false))?.FirstOrDefault();
        // Only the first chosen path is used; a cancelled dialog yields null through the ?.
        // operator, and the empty check then returns.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        _statusService.Set($"Importing file...");

        Stopwatch sw = Stopwatch.StartNew();
        try
        {
            await using FileStream readStream = File.OpenRead(path);
            // The chosen file's content is passed to file.Write with false, the counterpart of
            // ExportFile's Read flag; the stream is closed before the success message.
            await file.Write(readStream, false);
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to import file");
            await _dialogService.ShowMessageDialog($"Failed to import \"{file.Name}\": {ex.Message}", StatusType.Error, true);
            return;
        }
        sw.Stop();
        _statusService.Set($"File imported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task ImportRawFile(FileData file)
    {
        // Mirrors ImportFile but routes folders to ImportRawFolder and passes true to Write.
        if (file is FolderFileData folder)
        {
            await this.ImportRawFolder(folder);
            return;
        }

        // Prompt user to select file
        string? path = (await _dialogService.ShowOpenFileDialog(false))?.FirstOrDefault();
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        _statusService.Set($"Importing file...");

        Stopwatch sw = Stopwatch.StartNew();
        try
        {
            await using FileStream readStream = File.OpenRead(path);
            // The true flag matches ExportRawFile, so a raw export can be read back with this
            // method.
            await file.Write(readStream, true);
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to import file");
            await _dialogService.ShowMessageDialog($"Failed to import \"{file.Name}\": {ex.Message}", StatusType.Error, true);
            return;
        }
        sw.Stop();
        _statusService.Set($"File imported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task ImportTextFile(FileData file)
    {
        if (file is FolderFileData folder)
        {
            await this.ImportTextFolder(folder);
            return;
        }

        // As in ExportTextFile, a file type without a text factory ends the call before the file
        // dialog opens.
        IEditorFactory? factory = FactoryGetter.Invoke(_textEditorProvider, file.GetType()).FirstOrDefault();
        if (factory == null)
        {
            return;
        }

        // Prompt user to select file
        string? filePath = (await _dialogService.ShowOpenFileDialog(false))?.FirstOrDefault();
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }

        _statusService.Set($"Importing file...");

        Stopwatch sw = Stopwatch.StartNew();
        // The temporary editor receives the imported text and is disposed in the finally, even
        // after the early return in the catch.
        IEditorData tab = await factory.CreateEditor(file);
        ITextEditorData data = (ITextEditorData)tab;
        try
        {
            try
            {
                // Without an explicit encoding, File.ReadAllTextAsync detects a byte order mark
                // and otherwise reads UTF-8, so files written by the text export read back the
                // same way.
                string content = await File.ReadAllTextAsync(filePath);
                // The text is handed to the temporary editor's ImportText, which is where it is
                // parsed into the file.
                await data.ImportText(content);
            }
            catch (Exception ex)
            {
                _statusService.Set($"Failed to import file");
                await _dialogService.ShowMessageDialog($"Failed to import \"{file.Name}\": {ex.Message}", StatusType.Error, true);
                return;
            }
        }
        finally
        {
            await data.DisposeAsync();
        }
        sw.Stop();
        _statusService.Set($"File imported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task ImportFolder(ContainerFileData containerFile, bool containerAsFolder = false)
    {
        // Prompt user to select folder
        string? directory = await _dialogService.ShowOpenFolderDialog();
        // Every folder import starts with the folder prompt, and a cancelled dialog returns before
        // any status change.
        if (string.IsNullOrEmpty(directory))
        {
            return;
        }

        string type = containerFile is FolderFileData ? "folder" : "file content";

        _statusService.Set($"Importing {type}...");

        Stopwatch sw = Stopwatch.StartNew();
        try
        {
            // The container's children are initialized before matching so the predicate below can
            // compare against their names.
            await containerFile.InitAll();

            // All files below the chosen directory are collected, including those in
            // subdirectories.
            string[] files = Directory.GetFiles(directory, "*", SearchOption.AllDirectories);

            // MatchPaths pairs disk paths with container entries; the predicate compares an
            // entry's Name with a file name using ordinal, case-sensitive string equality, so
            // "A.bin" does not match an entry named "a.bin".
            IDictionary<string, FileData> map = FolderBuilder.MatchPaths(
                containerFile,
                directory,
                files,
                (file, fileName) => file.Name.Equals(fileName), containerAsFolder);

            // Keys are the disk paths and values the target entries; the first entry whose write
            // fails ends the import, leaving earlier entries already written.
            foreach ((string filePath, FileData file) in map)
            {
                try
                {
                    await using FileStream readStream = File.OpenRead(filePath);
                    await file.Write(readStream, false);
                }
                catch (Exception ex)
                {
                    _statusService.Set($"Failed to import {type}");
                    await _dialogService.ShowMessageDialog($"Failed to import \"{file.Name}\": {ex.Message}", StatusType.Error, true);
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to import {type}");
            await _dialogService.ShowMessageDialog($"Failed to import \"{containerFile.Name}\": {ex.Message}", StatusType.Error, true);
            return;
        }

        sw.Stop();
        _statusService.Set($"{type.Capitalize()} imported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task ImportRawFolder(ContainerFileData containerFile, bool containerAsFolder = false)
    {
        // Prompt user to select folder
        string? directory = await _dialogService.ShowOpenFolderDialog();
        // Identical to ImportFolder except that each entry receives Write with true.
        if (string.IsNullOrEmpty(directory))
        {
            return;
        }

        string type = containerFile is FolderFileData ? "folder" : "file content";

        _statusService.Set($"Importing {type}...");

        Stopwatch sw = Stopwatch.StartNew();
        try
        {
            await containerFile.InitAll();

            string[] files = Directory.GetFiles(directory, "*", SearchOption.AllDirectories);

            // The same name-equality predicate as ImportFolder pairs disk files with entries.
            IDictionary<string, FileData> map = FolderBuilder.MatchPaths(
                containerFile,
                directory,
                files,
                (file, fileName) => file.Name.Equals(fileName),
                containerAsFolder);

            foreach ((string filePath, FileData file) in map)
            {
                try
                {
                    await using FileStream readStream = File.OpenRead(filePath);
                    // The true flag mirrors ImportRawFile for each matched entry.
                    await file.Write(readStream, true);
                }
                catch (Exception ex)
                {
                    _statusService.Set($"Failed to import {type}");
                    await _dialogService.ShowMessageDialog($"Failed to import \"{file.Name}\": {ex.Message}", StatusType.Error, true);
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to import {type}");
            await _dialogService.ShowMessageDialog($"Failed to import \"{containerFile.Name}\": {ex.Message}", StatusType.Error, true);
            return;
        }

        sw.Stop();
        _statusService.Set($"{type.Capitalize()} imported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task ImportTextFolder(ContainerFileData containerFile, bool containerAsFolder = false)
    {
        // Prompt user to select folder
        string? directory = await _dialogService.ShowOpenFolderDialog();
        if (string.IsNullOrEmpty(directory))
        {
            return;
        }

        string type = containerFile is FolderFileData ? "folder" : "file content";

        _statusService.Set($"Importing {type}...");

        Stopwatch sw = Stopwatch.StartNew();
        try
        {
            await containerFile.InitAll();

            string[] files = Directory.GetFiles(directory, "*", SearchOption.AllDirectories);

            // The predicate appends ".txt" to the entry name, reversing ExportTextFolder's naming:
            // a disk file "a.bin.txt" matches an entry named "a.bin".
            IDictionary<string, FileData> map = FolderBuilder.MatchPaths(
                containerFile,
                directory,
                files,
                (file, fileName) => (file.Name + ".txt").Equals(fileName),
                containerAsFolder);

            foreach ((string importFilePath, FileData file) in map)
            {
                // Matched entries without a text factory are skipped without a message.
                IEditorFactory? factory = FactoryGetter.Invoke(_textEditorProvider, file.GetType()).FirstOrDefault();
                if (factory == null)
                {
                    continue;
                }

                IEditorData tab = await factory.CreateEditor(file);
                ITextEditorData data = (ITextEditorData)tab;
                try
                {
                    try
                    {
                        // UTF-8 is given explicitly here, while ImportTextFile relies on the
                        // default detection.
                        string content = await File.ReadAllTextAsync(importFilePath, Encoding.UTF8);
                        await data.ImportText(content);
                    }
                    catch (Exception ex)
                    {
                        _statusService.Set($"Failed to import {type}");
                        await _dialogService.ShowMessageDialog($"Failed to import \"{file.Name}\": {ex.Message}", StatusType.Error, true);
                        return;
                    }
                }
                finally
                {
                    await data.DisposeAsync();
                }
            }
        }
        catch (Exception ex)
        {
            _statusService.Set($"Failed to import {type}");
            await _dialogService.ShowMessageDialog($"Failed to import \"{containerFile.Name}\": {ex.Message}", StatusType.Error, true);
            return;
        }

        sw.Stop();
        // Reaching this line means every matched entry was imported or skipped; any failure
        // returned earlier.
        _statusService.Set($"{type.Capitalize()} imported in {sw.Elapsed.TotalSeconds:F2}s");
    }

    /// <inheritdoc/>
    public async Task<bool> LoadEditorData(FileData file, bool asPreview = false)
    {
        // Get the default text editor factory
        IEditorFactory? factory = _editorService.GetDefaultFactory(file.GetType());
        // A file type without a default factory returns false without any message.
        if (factory == null)
        {
            return false;
        }

        try
        {
            // The new editor goes into the active tab group; asPreview is passed on, and the
            // selection handler uses true so browsing files opens them as previews.
            IEditorData tab = await factory.CreateEditor(file);
            await _editorService.LoadTab(tab, _editorService.ActiveTabGroup, asPreview);
        }
        catch (Exception ex)
        {
            _statusService.Set("Failed to load editor content");
            await _dialogService.ShowMessageDialog($"Failed to create editor content for file: {ex.Message}", StatusType.Error, true);
            return false;
        }

        return true;
    }

    /// <inheritdoc/>
    public async Task<bool> LoadEditorData(FileData file, IEditorTabGroup tabGroup, int index)
    {
        // Get the default text editor factory
        IEditorFactory? factory = _editorService.GetDefaultFactory(file.GetType());
        // Same as the preview overload, except the editor goes into the given group at the given
        // index.
        if (factory == null)
        {
            return false;
        }

        try
        {
            IEditorData tab = await factory.CreateEditor(file);
            await _editorService.LoadTab(tab, tabGroup, index);
        }
        catch (Exception ex)
        {
            _statusService.Set("Failed to load editor content");
            await _dialogService.ShowMessageDialog($"Failed to create editor content for file: {ex.Message}", StatusType.Error, true);
            return false;
        }

        return true;
    }

    /// <inheritdoc/>
    public async Task<bool> LoadEditorData(FileData file, IEditorTabGroup tabGroup, SplitDirection direction)
    {
        // Get the default text editor factory
        IEditorFactory? factory = _editorService.GetDefaultFactory(file.GetType());
        // Same again, but the editor service places the tab next to the given group in the given
        // direction.
        if (factory == null)
        {
            return false;
        }

        try
        {
            IEditorData tab = await factory.CreateEditor(file);
            await _editorService.LoadTab(tab, tabGroup, direction);
        }
        catch (Exception ex)
        {
            _statusService.Set("Failed to load editor content");
            await _dialogService.ShowMessageDialog($"Failed to create editor content for file: {ex.Message}", StatusType.Error, true);
            return false;
        }

        return true;
    }

    /// <inheritdoc/>
    public async Task<bool> LoadEditorData(IGameConfigEntry entry)
    {
        // Try to focus tab with the selected Game Config file
        foreach (IEditorTabGroup tabGroup in this._editorService.TabGroups)
        {
            // Existing tabs are searched first: the first tab whose file is a GameConfigFileData
            // for an equal entry is focused, with its group made active, and true is returned
            // without creating another editor.
            foreach (IEditorData editorData in tabGroup.Tabs)
            {
                if (editorData.File is GameConfigFileData configFile && configFile.Entry.Equals(entry))
                {
                    this._editorService.SetActiveTabGroup(tabGroup);
                    tabGroup.Select(editorData);
                    return true;
                }
            }
        }

        // Open new tab
        FileData file;
        try
        {
            // The store supplies the editable file for the entry; an exception here gets the same
            // message as a failing editor creation.
            file = this._gameConfigStore.GetEditFile(entry);
        }
        catch (Exception ex)
        {
            _statusService.Set("Failed to load editor content");
            await _dialogService.ShowMessageDialog($"Failed to create editor content for file: {ex.Message}", StatusType.Error, true);
            return false;
        }

        // Delegates to the first overload, so the config opens in the active group and not as a
        // preview.
        return await this.LoadEditorData(file);
    }

    /// <inheritdoc/>
    public async Task<bool> ReloadEditorData(IEditorData tab)
    {
        try
        {
            // The tab's Revert Changes menu entry calls this directly, so unlike RevertChanges for
            // files no confirmation is asked.
            await tab.Reload();
        }
        catch (Exception ex)
        {
            _statusService.Set("Failed to reload editor content");
            await _dialogService.ShowMessageDialog($"Failed to reload editor content: {ex.Message}", StatusType.Error, true);
            return false;
        }

        return true;
    }

    /// <inheritdoc/>
    public async Task<bool> SaveEditorData(IEditorData tab)
    {
        try
        {
            // Used by the tab's Save action and by CloseTab; failure shows a dialog and returns
            // false so callers can stop.
            await tab.Save();
        }
        catch (Exception ex)
        {
            _statusService.Set("Failed to save editor content");
            await _dialogService.ShowMessageDialog($"Failed to save editor content to file: {ex.Message}", StatusType.Error, true);
            return false;
        }

        return true;
    }

    /// <inheritdoc/>
    public async Task<bool> SaveEditorData(IEnumerable<IEditorData> tabs)
    {
        // Tabs are saved in order and the first failure stops the rest, leaving earlier tabs
        // saved; SaveFile, SaveFiles, ConfirmCloseTabs and CloseAllFiles rely on the false result
        // to abort.
        foreach (IEditorData tab in tabs)
        {
            try
            {
                await tab.Save();
            }
            catch (Exception ex)
            {
                _statusService.Set("Failed to save editor content");
                await this._dialogService.ShowMessageDialog($"Failed to save editor content to file: {ex.Message}", StatusType.Error, true);
                return false;
            }
        }

        return true;
    }

    /// <inheritdoc/>
    public async Task CloseTab(IEditorData tab, IEditorTabGroup tabGroup)
    {
        // A tab that is not in the given group is ignored without a message.
        if (!tabGroup.Tabs.Contains(tab))
        {
            // Tab not in group
            return;
        }

        // The prompt appears only when the tab is modified and IsLastTab reports true; any other
        // tab closes without asking even if modified.
        if (tab.IsModified && _editorService.IsLastTab(tab))
        {
            DialogButtons result = await this._dialogService.ShowMessageDialog("You have unsaved changes. Save file before closing?",
                StatusType.Warning, DialogButtons.YesNoCancel, true);

            switch (result)
            {
                case DialogButtons.Yes:
                    if (!await this.SaveEditorData(tab))
                    {
                        return;
                    }
                    break;
                case DialogButtons.No:
                    // No clears the modified flag on the tab's file, so later checks on that file
                    // no longer see unsaved changes.
                    tab.File.IsModified = false;
                    break;
                case DialogButtons.Cancel:
                    return;
            }
        }

        // Reached after Yes with a successful save, after No, or when no prompt was needed.
        await this._editorService.CloseTab(tab, tabGroup);
    }

    /// <inheritdoc/>
    public async Task CloseTabs(IEnumerable<IEditorData> tabs)
    {
        // An array is reused as it is; any other sequence is copied once so it is not enumerated
        // again for the filter and for the close call.
        IEditorData[] tabArr = tabs as IEditorData[] ?? tabs.ToArray();
        // Only modified tabs for which IsLastTab reports true are offered to the single
        // confirmation prompt.
        List<IEditorData> modifiedTabs = tabArr.Where(tab => tab.IsModified && this._editorService.IsLastTab(tab)).ToList();
        // When the prompt is cancelled or a save fails, none of the tabs close.
        if (await this.ConfirmCloseTabs(modifiedTabs))
        {
            await this._editorService.CloseTabs(tabArr);
        }
    }

    /// <summary>
    /// Asks once whether to save the given modified tabs; false when the close is cancelled or a save fails.
    /// </summary>
    private async Task<bool> ConfirmCloseTabs(IReadOnlyCollection<IEditorData> modifiedTabs)
    {
        // No modified tabs means no prompt and a true result.
        if (modifiedTabs.Count > 0)
        {
            DialogButtons result = await this._dialogService.ShowMessageDialog("You have unsaved changes. Save files before closing?",
                StatusType.Warning, DialogButtons.YesNoCancel, true);

            switch (result)
            {
                // Yes saves all listed tabs and stops at the first one that fails, returning
                // false.
                case DialogButtons.Yes:
                    if (!await this.SaveEditorData(modifiedTabs))
                    {
                        return false;
                    }
                    break;
                // No clears the modified flag on each tab's file so the close proceeds without
                // saving.
                case DialogButtons.No:

                    foreach (IEditorData tab in modifiedTabs)
                    {
                        tab.File.IsModified = false;
                    }

                    break;
                case DialogButtons.Cancel:
                    return false;
            }
        }

        // Any result other than Cancel or a failed save reaches this line and lets the close go
        // ahead.
        return true;
    }

    /// <inheritdoc/>
    public async Task CloseTabs(IEnumerable<IEditorData> tabs, IEditorTabGroup tabGroup)
    {
        List<IEditorData> foundTabs = new();
        List<IEditorData> modifiedTabs = new();

        // Tabs outside the group are dropped; found tabs are copied into a separate list before
        // closing.
        foreach (IEditorData tab in tabs)
        {
            if (tabGroup.Tabs.Contains(tab))
            {
                foundTabs.Add(tab);

                if (tab.IsModified && _editorService.IsLastTab(tab))
                {
                    modifiedTabs.Add(tab);
                }
            }
        }

        // When none of the given tabs belong to the group, nothing is prompted or closed.
        if (foundTabs.Count == 0)
        {
            return;
        }

        // The same single prompt as the ungrouped overload covers the modified tabs found in this
        // group.
        if (await this.ConfirmCloseTabs(modifiedTabs))
        {
            await this._editorService.CloseTabs(foundTabs, tabGroup);
        }
    }

    /// <inheritdoc/>
    public Task CloseTabGroup(IEditorTabGroup tabGroup)
    {
        // The group's own tab collection is passed in, but CloseTabs copies the matching tabs
        // before closing, so the editor service is not handed the group's live collection.
        return this.CloseTabs(tabGroup.Tabs, tabGroup);
    }

    /// <inheritdoc/>
    public async Task CloseFile(FileData file)
    {
        // Close all opened tabs of the file, every view of each; the prompt covers one view of each tab
        if (await this.ConfirmCloseTabs(this._editorService.GetAllUniqueTabs(file, true)))
        {
            // The file's tabs go to ConfirmCloseTabs without an IsLastTab filter, so any returned
            // modified tab leads to the prompt.
            await this._editorService.CloseFile(file);
        }
    }

    /// <inheritdoc/>
    public async Task CloseAllFiles()
    {
        // The snapshot holds every unique tab; if any of them is modified, one prompt covers them
        // all.
        IEditorData[] tabs = this._editorService.GetAllUniqueTabs(false).ToArray();
        if (tabs.Any(file => file.IsModified))
        {
            DialogButtons result = await _dialogService.ShowMessageDialog("You have unsaved changes. Save files before closing?", StatusType.Warning, DialogButtons.YesNoCancel, true);
            switch (result)
            {
                // Yes saves every tab in the snapshot, modified or not, and a failure cancels the
                // close.
                case DialogButtons.Yes:
                    if (!await this.SaveEditorData(tabs))
                    {
                        return;
                    }
                    break;
                // No falls through without clearing modified flags and closes everything.
                case DialogButtons.Cancel:
                    return;
            }
        }

        // Goes straight to the editor service once the prompt allows it.
        await this._editorService.CloseAllFiles();
    }

    /// <inheritdoc/>
    public async Task UnloadFile(FileData file)
    {
        // Virtual files cannot be unloaded; the call returns without a message.
        if (file.IsVirtual)
        {
            // Prohibit unloading virtual files
            return;
        }

        // Yes goes through SaveFile, which can prompt again about unsaved tabs when the file is
        // the current config; No clears the file's modified flag.
        if (file.IsModified)
        {
            DialogButtons result = await this._dialogService.ShowMessageDialog($"Do you want to save the changes you made to \"{file.Name}\"? Your changes will be lost if you don't save them.",
                StatusType.Warning, DialogButtons.YesNoCancel, true);

            switch (result)
            {
                case DialogButtons.Yes:
                    if (!await this.SaveFile(file))
                    {
                        return;
                    }
                    break;
                case DialogButtons.No:
                    file.IsModified = false;
                    break;
                case DialogButtons.Cancel:
                    return;
            }
        }

        // Close all tabs
        await this._editorService.CloseFile(file);

        // Close all tabs of the contained content if archive
        if (file is ContainerFileData containerFile)
        {
            // For a container, editors of every entry returned by FindAll are closed as well,
            // after the container's own tabs.
            await this._editorService.CloseFiles(containerFile.FindAll());
        }

        // Unload file and folders
        ContainerFileData? parent = file.Parent;
        // The parent is read before Unload; the loop then walks up and unloads each ancestor that
        // reports no children.
        file.Unload();

        // Example: a file alone in folder B, with B alone in folder A; unloading the file leaves B
        // empty, so B is unloaded, and if A then reports no children it is unloaded too. The walk
        // stops at the first ancestor that still has children.
        while (parent != null && parent.Children.Count == 0)
        {
            ContainerFileData? grandparent = parent.Parent;
            parent.Unload();
            parent = grandparent;
        }

        // Remove from list
        this._fileListService.Remove(file);
        // Refresh runs after the removal so the browser redraws without the unloaded file and any
        // ancestors unloaded above.
        this._fileListService.Refresh();
    }

    /// <inheritdoc/>
    public async Task UnloadAllFiles()
    {
        // Save files
        IList<FileData> files = this._fileListService.Files.ToArray();
        // The list is copied before Clear so the files can still be unloaded afterwards; Yes saves
        // through SaveAllFiles and a failed save cancels the unload.
        if (files.Any(file => file.IsModified))
        {
            DialogButtons result = await _dialogService.ShowMessageDialog("You have unsaved changes. Save files before unloading?", StatusType.Warning, DialogButtons.YesNoCancel, true);
            switch (result)
            {
                case DialogButtons.Yes:
                    if (!await this.SaveAllFiles())
                    {
                        return;
                    }
                    break;
                case DialogButtons.Cancel:
                    return;
            }
        }

        // Close all tabs
        await this._editorService.CloseAllFiles();

        // Clear list
        this._fileListService.Clear();

        // Unload all files
        foreach (FileData file in files)
        {
            // Files are unloaded only after every editor is closed and the list is empty.
            file.Unload();
        }
    }

    /// <summary>
    /// Builds the context actions for a header file context action collection.
    /// </summary>
    /// <param name="actions">The context action collection to build the actions for.</param>
    private void BuildDefaultHeaderFileActions(ContextActionCollection actions)
    {
        // Setup new actions
        actions.Add(
            new()
            {
                Id = "new",
                Order = 0,
                Actions =
                [
                    new()
                    {
                        // The provider invokes this builder each time it needs the header menu;
                        // Active values are computed at that moment, while the OnClick lambdas
                        // read the selection again when clicked. Groups are ordered by Order in
                        // steps of ten.
                        Label = "New Window",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Plus>(),
                        OnClick = () => _windowManager.Create()
                    }
                ]
            });

        // Setup open actions
        actions.Add(
            new()
            {
                Id = "open",
                Order = 10,
                Actions =
                [
                    new()
                    {
                        // LoadFiles with no arguments and LoadFolder with no path both open a
                        // selection dialog first.
                        Label = "Open File...",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.SquareArrowOutUpRight>(),
                        OnClick = () => this.LoadFiles()
                    },
                    new()
                    {
                        Label = "Open Folder...",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.FolderOpen>(),
                        OnClick = () => this.LoadFolder()
                    }
                ]
            });

        // Setup save actions
        actions.Add(
            new()
            {
                Id = "save",
                Order = 20,
                Actions =
                [
                    new()
                    {
                        // Each OnClick checks SelectedFile for null again, because the selection
                        // may change between building the menu and the click.
                        Label = "Save",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Save>(),
                        OnClick = () => _fileListService.SelectedFile == null ? Task.CompletedTask : this.SaveFile(_fileListService.SelectedFile),
                        Active = _fileListService.SelectedFile?.IsModified == true
                    },
                    new()
                    {
                        Label = "Save All",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.SaveAll>(),
                        OnClick = this.SaveAllFiles,
                        Active = this._fileListService.Files.Any(file => file.IsModified)
                    },
                    new()
                    {
                        Label = "Revert Changes",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Undo2>(),
                        OnClick = () => _fileListService.SelectedFile == null ? Task.CompletedTask : this.RevertChanges(_fileListService.SelectedFile),
                        Active = _fileListService.SelectedFile?.IsModified == true
                    },
                ]
            });

        // Setup close actions
        actions.Add(
            new()
            {
                Id = "close",
                Order = 30,
                Actions =
                [
                    new()
                    {
                        // Close acts on the file behind the active group's selected tab, so
                        // CloseFile closes every tab of that file, not just the selected one.
                        Label = "Close",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.X>(),
                        OnClick = () => _editorService.ActiveTabGroup.SelectedTab != null ? this.CloseFile(_editorService.ActiveTabGroup.SelectedTab.File) : Task.CompletedTask,
                        Active = _editorService.ActiveTabGroup.SelectedTab != null
                    },
                    new()
                    {
                        Label = "Close All",
                        OnClick = this.CloseAllFiles,
                        Active = _editorService.ActiveTabGroup.Tabs.Count > 0
                    }
                ]
            });

        // Setup unload actions
        actions.Add(
            new()
            {
                Id = "unload",
                Order = 40,
                Actions =
                [
                    new()
                    {
                        // The check "SelectedFile?.IsVirtual == false" is false both for no
                        // selection and for a virtual file, so Unload does nothing in either case.
                        Label = "Unload",
                        OnClick = () => _fileListService.SelectedFile?.IsVirtual == false ? this.UnloadFile(_fileListService.SelectedFile) : Task.CompletedTask,
                        Active = _fileListService.SelectedFile?.IsVirtual == false
                    },
                    new()
                    {
                        Label = "Unload All",
                        OnClick = this.UnloadAllFiles,
                        Active = _fileListService.Count > 0
                    }
                ]
            });

        // Setup system actions
        actions.Add(
            new()
            {
                Id = "system",
                Order = 50,
                Actions =
                [
                    new()
                    {
                        // The three system entries open dialogs by type through the dialog
                        // service.
                        Label = "Settings",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Settings>(),
                        OnClick = () => _dialogService.ShowDialog<SettingsDialog>(false)
                    },
                    new()
                    {
                        Label = "Check for Update",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Package>(),
                        OnClick = () => _dialogService.ShowDialog<UpdateDialog>(false)
                    },
                    new()
                    {
                        Label = "About",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Info>(),
                        OnClick = () => _dialogService.ShowDialog<AboutDialog>(false)
                    }
                ]
            });
    }

    /// <summary>
    /// Builds the context actions for a header data context action collection.
    /// </summary>
    /// <param name="actions">The context action collection to build the actions for.</param>
    private void BuildDefaultHeaderDataActions(ContextActionCollection actions)
    {
        // Setup config actions
        actions.Add(
            new()
            {
                Id = "config",
                Order = 0,
                Actions =
                [
                    new()
                    {
                        // The game config dialog is opened by type; its outcome is handled by the
                        // dialog itself.
                        Label = "Change Game Config...",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.FileCog>(),
                        OnClick = () => _dialogService.ShowDialog<GameConfigSelectDialog>(false)
                    }
                ]
            });
    }

    /// <summary>
    /// Builds the context actions for a header view context action collection.
    /// </summary>
    /// <param name="actions">The context action collection to build the actions for.</param>
    private void BuildDefaultHeaderViewActions(ContextActionCollection actions)
    {
        // Setup split actions
        actions.Add(
            new()
            {
                Id = "split",
                Order = 0,
                Actions =
                [
                    new()
                    {
                        // Each split duplicates the active group's selected tab in its direction;
                        // with no selected tab the action returns a completed task and is
                        // inactive.
                        Label = "Split Left",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.ArrowLeft>(),
                        OnClick = () => _editorService.ActiveTabGroup.SelectedTab != null ? _editorService.DuplicateTab(_editorService.ActiveTabGroup.SelectedTab, _editorService.ActiveTabGroup, SplitDirection.Left) : Task.CompletedTask,
                        Active = _editorService.ActiveTabGroup.SelectedTab != null
                    },
                    new()
                    {
                        Label = "Split Right",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.ArrowRight>(),
                        OnClick = () => _editorService.ActiveTabGroup.SelectedTab != null ? _editorService.DuplicateTab(_editorService.ActiveTabGroup.SelectedTab, _editorService.ActiveTabGroup, SplitDirection.Right) : Task.CompletedTask,
                        Active = _editorService.ActiveTabGroup.SelectedTab != null
                    },
                    new()
                    {
                        Label = "Split Up",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.ArrowUp>(),
                        OnClick = () => _editorService.ActiveTabGroup.SelectedTab != null ? _editorService.DuplicateTab(_editorService.ActiveTabGroup.SelectedTab, _editorService.ActiveTabGroup, SplitDirection.Top) : Task.CompletedTask,
                        Active = _editorService.ActiveTabGroup.SelectedTab != null
                    },
                    new()
                    {
                        Label = "Split Down",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.ArrowDown>(),
                        OnClick = () => _editorService.ActiveTabGroup.SelectedTab != null ? _editorService.DuplicateTab(_editorService.ActiveTabGroup.SelectedTab, _editorService.ActiveTabGroup, SplitDirection.Bottom) : Task.CompletedTask,
                        Active = _editorService.ActiveTabGroup.SelectedTab != null
                    },
                ]
            });

        // Setup duplicate actions
        actions.Add(
            new()
            {
                Id = "duplicate",
                Order = 10,
                Actions =
                [
                    new()
                    {
                        // These duplicate the whole active group, yet they are gated on a selected
                        // tab being present.
                        Label = "Duplicate Horizontal",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.UnfoldHorizontal>(),
                        OnClick = () => _editorService.ActiveTabGroup.SelectedTab != null ? _editorService.DuplicateTabGroup(_editorService.ActiveTabGroup, SplitDirection.Right) : Task.CompletedTask,
                        Active = _editorService.ActiveTabGroup.SelectedTab != null
                    },
                    new()
                    {
                        Label = "Duplicate Vertical",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.UnfoldVertical>(),
                        OnClick = () => _editorService.ActiveTabGroup.SelectedTab != null ? _editorService.DuplicateTabGroup(_editorService.ActiveTabGroup, SplitDirection.Bottom) : Task.CompletedTask,
                        Active = _editorService.ActiveTabGroup.SelectedTab != null
                    }
                ]
            });

        // Setup zoom actions
        actions.Add(
            new()
            {
                Id = "zoom",
                Order = 20,
                Actions =
                [
                    new()
                    {
                        // Zoom handlers are bound as method groups, and Active comes from the
                        // browser context at build time. Reset is active when CurrentZoom is below
                        // or above 1.0: 1.25 enables it, exactly 1.0 disables it, and NaN also
                        // disables it because both comparisons fail.
                        Label = "Zoom In",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Plus>(),
                        OnClick = _browserContextService.ZoomIn,
                        Active = _browserContextService.CanZoomIn
                    },
                    new()
                    {
                        Label = "Zoom Out",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Minus>(),
                        OnClick = _browserContextService.ZoomOut,
                        Active = _browserContextService.CanZoomOut
                    },
                    new()
                    {
                        Label = "Reset Zoom",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Undo2>(),
                        OnClick = _browserContextService.ResetZoom,
                        Active = _browserContextService.CurrentZoom is < 1.0d or > 1.0d
                    }
                ]
            });

        // Setup glossary actions
        actions.Add(
            new()
            {
                Id = "glossary",
                Order = 30,
                Actions =
                [
                    new()
                    {
                        // TogglePanel is synchronous, so the lambda returns a completed task to
                        // fit the async OnClick.
                        Label = "Toggle Tag Glossary",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.ListCollapse>(),
                        OnClick = () =>
                        {
                            this._layoutManager.TogglePanel(PanelPosition.Right);
                            return Task.CompletedTask;
                        }
                    }
                ]
            });

        // Setup debug actions
        if (this._debugSettings.CurrentValue.Enabled)
        {
            // The debug group is added only when debug mode is enabled at the time the menu is
            // built; Order 100 places it after the other groups.
            actions.Add(
                new()
                {
                    Id = "debug",
                    Order = 100,
                    Actions =
                    [
                        new()
                        {
                            Label = "Open Dev Tools",
                            Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Toolbox>(),
                            OnClick = _browserContextService.ShowDevTools
                        }
                    ]
                });
        }
    }

    /// <summary>
    /// Builds the context actions for a file browser context action collection.
    /// </summary>
    /// <param name="actions">The context action collection to build the actions for.</param>
    /// <param name="file">The file to build the action for.</param>
    private void BuildDefaultFileBrowserActions(ContextActionCollection actions, FileData file)
    {
        // Setup primary property actions
        actions.Add(
            new()
            {
                Id = "file",
                Order = 0,
                Actions =
                [
                    new()
                    {
                        // The file is captured by each closure, so these actions keep acting on
                        // the file the menu was built for.
                        Label = "Save",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Save>(),
                        OnClick = () => this.SaveFile(file),
                        Active = file.IsModified
                    },
                    new()
                    {
                        Label = "Revert Changes",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Undo2>(),
                        OnClick = () => this.RevertChanges(file),
                        Active = file.IsModified
                    }
                ]
            });

        // Setup file explorer actions
        ContextActionGroup explorerGroup = new()
        {
            Id = "explorer",
            Order = 10,
            Actions =
            [
                new()
                {
                    // Passes the file's InternalFilePath to the dialog service to reveal it.
                    Label = "Show in File Explorer",
                    Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.SquareArrowOutUpRight>(),
                    OnClick = () => this._dialogService.ShowInFileExplorer(file.InternalFilePath)
                }
            ],
        };

        // Add additional file explorer actions for containers
        if (file is ContainerFileData containerFile)
        {
            // Containers get an extra action that initializes the container first, then opens a
            // FolderFileData at its InternalFilePath and any other container at the directory from
            // GetTempDir.
            explorerGroup.Actions.Add(
                new()
                {
                    Label = "Show Content in File Explorer",
                    OnClick = async () =>
                    {
                        await containerFile.Init();

                        if (containerFile is FolderFileData)
                        {
                            await this._dialogService.OpenFileExplorerPath(containerFile.InternalFilePath);
                        }
                        else
                        {
                            await this._dialogService.OpenFileExplorerPath(containerFile.GetTempDir());
                        }
                    }
                });
        }

        actions.Add(explorerGroup);

        // Setup import/export actions
        if (file is not FolderFileData)
        {
            // Non-folder files get a plain export group; the decompressed entry is added only for
            // compressed files and the text entry only when a text factory exists.
            ContextActionGroup exportGroup = new()
            {
                Id = "export",
                Order = 20,
                Actions =
                [
                    new()
                    {
                        Label = "Export",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.FileOutput>(),
                        OnClick = () => this.ExportRawFile(file)
                    }
                ]
            };

            if (file.IsCompressed)
            {
                exportGroup.Actions.Add(
                    new()
                    {
                        Label = "Export (Decompressed)",
                        OnClick = () => this.ExportFile(file)
                    });
            }

            // The same first-factory check that ExportTextFile repeats when clicked decides
            // whether the text entry appears.
            if (FactoryGetter.Invoke(_textEditorProvider, file.GetType()).FirstOrDefault() != null)
            {
                exportGroup.Actions.Add(
                    new()
                    {
                        Label = "Export (Text)",
                        OnClick = () => this.ExportTextFile(file)
                    });
            }

            actions.Add(exportGroup);
        }

        // Container content exports pass containerAsFolder true, unlike ExportFile's folder
        // routing, which keeps the default false; folders get only this group, other containers
        // get both export groups.
        if (file is ContainerFileData exportContainer)
        {
            actions.Add(
                new()
                {
                    Id = "export-folder",
                    Order = 21,
                    Actions =
                    [
                        new()
                        {
                            Label = "Export Content",
                            Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.FolderOutput>(),
                            OnClick = () => this.ExportRawFolder(exportContainer, true)
                        },
                        new()
                        {
                            Label = "Export Content (Decompressed)",
                            OnClick = () => this.ExportFolder(exportContainer, true)
                        },
                        new()
                        {
                            Label = "Export Content (Text)",
                            OnClick = () => this.ExportTextFolder(exportContainer, true)
                        }
                    ]
                });
        }

        // Import groups appear only for files that are not read-only, mirroring the export groups
        // with Orders 30 and 31.
        if (!file.IsReadOnly)
        {
            if (file is not FolderFileData)
            {
                ContextActionGroup importGroup = new()
                {
                    Id = "import",
                    Order = 30,
                    Actions =
                    [
                        new()
                        {
                            Label = "Import",
                            Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.FileInput>(),
                            OnClick = () => this.ImportRawFile(file)
                        }
                    ]
                };

                if (file.IsCompressed)
                {
                    importGroup.Actions.Add(
                        new()
                        {
                            Label = "Import (Decompressed)",
                            OnClick = () => this.ImportFile(file)
                        });
                }

                // The text import entry follows the same factory check as the text export entry.
                if (FactoryGetter.Invoke(_textEditorProvider, file.GetType()).FirstOrDefault() != null)
                {
                    importGroup.Actions.Add(
                        new()
                        {
                            Label = "Import (Text)",
                            OnClick = () => this.ImportTextFile(file)
                        });
                }

                actions.Add(importGroup);
            }

            if (file is ContainerFileData importContainer)
            {
                actions.Add(
                    new()
                    {
                        Id = "import-folder",
                        Order = 31,
                        Actions =
                        [
                            new()
                            {
                                Label = "Import Content",
                                Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.FolderInput>(),
                                OnClick = () => this.ImportRawFolder(importContainer, true)
                            },
                            new()
                            {
                                Label = "Import Content (Decompressed)",
                                OnClick = () => this.ImportFolder(importContainer, true)
                            },
                            new()
                            {
                                Label = "Import Content (Text)",
                                OnClick = () => this.ImportTextFolder(importContainer, true)
                            }
                        ]
                    });
            }
        }

        // Setup rename actions
        actions.Add(
            new()
            {
                Id = "rename",
                Order = 40,
                Actions =
                [
                    new()
                    {
                        // Rename is always offered; when the parent is read-only, RenameFile
                        // returns false without a message.
                        Label = "Rename",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.SquarePen>(),
                        OnClick = () => this.RenameFile(file)
                    }
                ]
            });

        // Setup unload actions
        if (!file.IsVirtual)
        {
            // Unload is offered only for non-virtual files, matching UnloadFile's own check.
            actions.Add(
                new()
                {
                    Id = "unload",
                    Order = 50,
                    Actions =
                    [
                        new()
                        {
                            Label = "Unload",
                            Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.X>(),
                            OnClick = () => this.UnloadFile(file)
                        }
                    ]
                });
        }
    }

    /// <summary>
    /// Builds the context actions for an editor tab context action collection.
    /// </summary>
    /// <param name="actions">The context action collection to build the actions for.</param>
    /// <param name="tab">The editor tab to build the action for.</param>
    /// <param name="tabGroup">The editor tab group of the target tab.</param>
    private void BuildDefaultEditorTabActions(ContextActionCollection actions, IEditorData tab, IEditorTabGroup tabGroup)
    {
        // Setup primary property actions
        actions.Add(
            new()
            {
                Id = "file",
                Order = 0,
                Actions =
                [
                    new()
                    {
                        // Save saves only this tab, Save All saves every tab of this group, and
                        // Revert reloads the tab through ReloadEditorData without confirmation.
                        Label = "Save",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Save>(),
                        OnClick = () => this.SaveEditorData(tab),
                        Active = tab.IsModified
                    },
                    new()
                    {
                        Label = "Save All",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.SaveAll>(),
                        OnClick = () => this.SaveEditorData(tabGroup.Tabs),
                        Active = tabGroup.Tabs.Any(t => t.IsModified)
                    },
                    new()
                    {
                        Label = "Revert Changes",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.Undo2>(),
                        OnClick = () => this.ReloadEditorData(tab),
                        Active = tab.IsModified
                    }
                ]
            });

        // Setup editor actions
        actions.Add(
            new()
            {
                Id = "editor",
                Order = 10,
                Actions =
                [
                    new()
                    {
                        // The dialog receives the file, the tab to replace and its group; the
                        // action is active only when more than one factory exists for the file's
                        // runtime type.
                        Label = "Reopen Editor with...",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.SquareArrowOutUpRight>(),
                        OnClick = () => this._dialogService.ShowDialog<SelectEditorDialog>(new DialogParameters
                        {
                            { "File", tab.File },
                            { "OldTab", tab },
                            { "TabGroup", tabGroup }
                        }),
                        Active = this._editorService.GetFactories(tab.File.GetType()).Count > 1
                    }
                ]
            });

        // Setup view actions
        actions.Add(
            new()
            {
                Id = "view",
                Order = 20,
                Actions =
                [
                    new()
                    {
                        // These splits act on the clicked tab and its group, not on the active
                        // group as the header's split actions do.
                        Label = "Split Left",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.ArrowLeft>(),
                        OnClick = () => _editorService.DuplicateTab(tab, tabGroup, SplitDirection.Left)
                    },
                    new()
                    {
                        Label = "Split Right",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.ArrowRight>(),
                        OnClick = () => _editorService.DuplicateTab(tab, tabGroup, SplitDirection.Right)
                    },
                    new()
                    {
                        Label = "Split Up",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.ArrowUp>(),
                        OnClick = () => _editorService.DuplicateTab(tab, tabGroup, SplitDirection.Top)
                    },
                    new()
                    {
                        Label = "Split Down",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.ArrowDown>(),
                        OnClick = () => _editorService.DuplicateTab(tab, tabGroup, SplitDirection.Bottom)
                    }
                ]
            });
    }

    /// <summary>
    /// Builds the context actions for an editor tab group context action collection.
    /// </summary>
    /// <param name="actions">The context action collection to build the actions for.</param>
    /// <param name="tabGroup">The editor tab group to build the action for.</param>
    private void BuildDefaultEditorTabGroupActions(ContextActionCollection actions, IEditorTabGroup tabGroup)
    {
        // Setup primary property actions
        actions.Add(
            new()
            {
                Id = "save",
                Order = 0,
                Actions =
                [
                    new()
                    {
                        // Saves every tab of the group and stops at the first failure.
                        Label = "Save All",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.SaveAll>(),
                        OnClick = () => this.SaveEditorData(tabGroup.Tabs),
                        Active = tabGroup.Tabs.Any(t => t.IsModified)
                    }
                ]
            });

        // Setup close actions
        actions.Add(
            new()
            {
                Id = "close",
                Order = 10,
                Actions =
                [
                    new()
                    {
                        // Close Saved passes only unmodified tabs, so none of them reaches the
                        // save prompt; Close All goes through CloseTabGroup and can prompt.
                        Label = "Close Saved",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.X>(),
                        OnClick = () => this.CloseTabs(tabGroup.Tabs.Where(tab => !tab.IsModified), tabGroup)
                    },
                    new()
                    {
                        Label = "Close All",
                        OnClick = () => this.CloseTabGroup(tabGroup)
                    }
                ]
            });

        // Setup view actions
        actions.Add(
            new()
            {
                Id = "view",
                Order = 20,
                Actions =
                [
                    new()
                    {
                        // Both duplicate the clicked group, to the right or below.
                        Label = "Duplicate Horizontal",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.UnfoldHorizontal>(),
                        OnClick = () => _editorService.DuplicateTabGroup(tabGroup, SplitDirection.Right)
                    },
                    new()
                    {
                        Label = "Duplicate Vertical",
                        Icon = LucideIconBuilder.Create<AeonSake.Blazor.Icons.Lucide.UnfoldVertical>(),
                        OnClick = () => _editorService.DuplicateTabGroup(tabGroup, SplitDirection.Bottom)
                    }
                ]
            });
    }

    /// <summary>
    /// Build app setting options for the file list settings.
    /// </summary>
    /// <param name="settings">The file list settings provider to build the options from.</param>
    /// <param name="logger">The logger instance to use.</param>
    /// <returns>A collection of options entries to use in the settings dialog.</returns>
    private static List<IOptionsEntry> BuildFileListSettingsSection(
        ISettingsProvider<FileListSettings> settings,
        ILogger logger)
    {
        return new List<IOptionsEntry>()
        {
            new NumericOptionsEntry<int>
            {
                // GetValue reads CurrentValue on every call, so the dialog shows the latest stored
                // threshold; SetValue updates it through the provider and logs the new value at
                // debug level.
                Title = "Virtualization Threshold",
                Description = "Threshold to use on which" +
                    " the file browser starts to render elements virtually." +
                    " Improves performance for large containers but" +
                    " will lose open/close state if scrolled out of view.",
                GetValue = () => settings.CurrentValue.VirtualizationThreshold,
                SetValue = (value) =>
                {
                    settings.Update(s => s.VirtualizationThreshold = value);
                    logger.LogDebug("File browser virtualization threshold was set to {Threshold}.", value);
                },
                Size = TextFieldSize.Small
            }
        };
    }

    /// <summary>
    /// Build app setting options for the update settings.
    /// </summary>
    /// <param name="settings">The update settings provider to build the options from.</param>
    /// <param name="logger">The logger instance to use.</param>
    /// <returns>A collection of options entries to use in the settings dialog.</returns>
    private static List<IOptionsEntry> BuildUpdateSettingsSection(
        ISettingsProvider<UpdateSettings> settings,
        ILogger logger)
    {
        return new List<IOptionsEntry>()
        {
            new BoolOptionsEntry
            {
                // Same pattern as the threshold entry, here for a boolean setting shown as a
                // toggle.
                Title = "Check on app start",
                Description = "Automatically check for available software updates when the application is started.",
                GetValue = () => settings.CurrentValue.CheckOnStart,
                SetValue = value =>
                {
                    settings.Update(s => s.CheckOnStart = value);
                    logger.LogDebug("Update check on start was set to {State}.", value);
                }
            }
        };
    }

    /// <summary>
    /// Build app setting options for the layout settings.
    /// </summary>
    /// <param name="settings">The layout settings provider to build the options from.</param>
    /// <param name="logger">The logger instance to use.</param>
    /// <returns>A collection of options entries to use in the settings dialog.</returns>
    private static List<IOptionsEntry> BuildLayoutSettingsSection(
        ISettingsProvider<LayoutSettings> settings,
        ILogger logger)
    {
        return new List<IOptionsEntry>()
        {
            new BoolOptionsEntry
            {
                // Same pattern again; the new value is written through the layout settings
                // provider and logged.
                Title = "Show File Path",
                Description = "Show the file path of the currently opened file above the editor.",
                GetValue = () => settings.CurrentValue.ShowFilePath,
                SetValue = value =>
                {
                    settings.Update(s => s.ShowFilePath = value);
                    logger.LogDebug("Show file path in editor was set to {State}.", value);
                }
            }
        };
    }

    /// <summary>
    /// Returns whether or not the given file is the current Game Config.
    /// </summary>
    /// <param name="file">The config file to look for.</param>
    /// <returns>True if the file is the current Game Config. False if not.</returns>
    private bool IsCurrentConfig(FileData file)
    {
        // Any file that is not a GameConfigFileData is never the current config; a config file
        // matches when its Entry equals the service's CurrentEntry.
        return file is GameConfigFileData configFile && configFile.Entry.Equals(this._gameConfigService.CurrentEntry);
    }

    /// <summary>
    /// Required method for game config change events.
    /// </summary>
    /// <param name="sender">The sender service of the event.</param>
    /// <param name="args">The event arguments.</param>
    private void OnGameConfigChanged(object? sender, EventArgs args)
    {
        // ReloadEditorTabs is async void, so this handler returns at once while the reload carries
        // on.
        this.ReloadEditorTabs();
    }

    /// <summary>
    /// Required method for game config reload events.
    /// </summary>
    /// <param name="sender">The sender service of the event.</param>
    /// <param name="args">The event arguments.</param>
    private async void OnGameConfigReloadRequired(object? sender, EventArgs args)
    {
        // The handler is async void, so the catch keeps any exception from escaping it;
        // LoadGameConfig already reports its own failures in dialogs.
        try
        {
            await this.LoadGameConfig(this._gameConfigService.CurrentEntry);
        }
        catch
        {
            // Ignore
        }
    }

    /// <summary>
    /// Reloads the editor tabs.
    /// </summary>
    private async void ReloadEditorTabs()
    {
        // Reload editors
        try
        {
            // Failures are collected instead of stopping the loop, so every tab gets its reload
            // attempt.
            List<Exception> exceptions = new();
            IEditorData? firstTab = null;

            // Tabs editing the current config itself are skipped; every other tab is reloaded.
            foreach (IEditorData tab in this._editorService.GetAllUniqueTabs(false))
            {
                if (!this.IsCurrentConfig(tab.File))
                {
                    try
                    {
                        await tab.Reload();
                    }
                    catch (Exception ex)
                    {
                        // firstTab keeps the first failing tab, because only a single failure is
                        // reported by name.
                        firstTab ??= tab;
                        exceptions.Add(ex);
                    }
                }
            }

            // When every reload succeeds, no dialog is shown.
            if (exceptions.Count == 0)
            {
                return;
            }

            // One failure names its file and exception message; two or more give a general
            // message. Example: three failures show only the "Several files" text.
            await this._dialogService.ShowMessageDialog(
                exceptions.Count == 1
                ? $"Failed to load \"{firstTab!.File.Name}\". Please verify that the Game Config aligns with the actual game data: {exceptions[0].Message}"
                : $"Several files failed to load with the selected Game Config. Please verify that the Game Config aligns with the actual game data.",
                StatusType.Error,
                true);
        }
        catch { }
    }

    /// <summary>
    /// Required method for file list selection change events.
    /// </summary>
    /// <param name="sender">The sender service of the event.</param>
    /// <param name="args">The event arguments.</param>
    private async void OnFileListSelectionChanged(object? sender, EventArgs args)
    {
        try
        {
            // The event is ignored unless the sender is the file list service with a selected
            // FileData that is not loading.
            if (sender is not IFileListService service
                || service.SelectedFile is not FileData file
                || file.IsLoading)
            {
                return;
            }

            if (file is ContainerFileData containerFile)
            {
                try
                {
                    // A container is initialized before an editor is opened for it; a failure
                    // shows a dialog and opens no editor.
                    await containerFile.Init();
                }
                catch (Exception ex)
                {
                    await this._dialogService.ShowMessageDialog($"Failed to load \"{file.Name}\": {ex.Message}", StatusType.Error, true);
                    return;
                }
            }

            // The selected file opens as a preview tab in the active group.
            await this.LoadEditorData(file, true);
        }
        catch { }
    }

    /// <summary>
    /// Saves the file and all its contents if it is a container.
    /// All open tabs are saved as well.
    /// </summary>
    /// <param name="file">The file to save.</param>
    private async Task SaveFileData(FileData file)
    {
        // Save editor tabs
        IReadOnlyCollection<IEditorData> tabs = this._editorService.GetAllUniqueTabs(file, true);
        // Tabs are saved before the file itself; a tab that throws stops the method before
        // file.Save, and the caller's catch reports it.
        foreach (IEditorData tab in tabs)
        {
            await tab.Save();
        }

        // Save file
        await file.Save();
    }

    /// <summary>
    /// Required method to catch inevitable window close events.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="args">The event data.</param>
    /// <returns>True if the window should stay open. False if it may close.</returns>
    private bool OnWindowClosing(object? sender, EventArgs args)
    {
        // We need to wait for the result of this task because
        // the non-async overridden caller method cannot handle this
        Task<bool> task = Task.Run(async () =>
        {
            // Ask whether or not to save files
            bool anyModified = this._fileListService.Files.Any(f => f.IsModified) || this._editorService.GetAllUniqueTabs(true).Count > 0;
            // Unsaved work is either a modified file in the list or any tab returned for true;
            // without either, the window closes with no prompt.
            if (anyModified)
            {
                DialogButtons result = await _dialogService.ShowMessageDialog(
                    "You have unsaved changes. Your changes will be lost if you don't save them. Save changes?",
                    StatusType.Warning, DialogButtons.YesNoCancel, true);

                // Cancel keeps the window open, and so does Yes followed by a failed save; No
                // proceeds and discards the changes. Example: Yes with SaveAllFiles returning
                // false yields true, so the window stays.
                if (result == DialogButtons.Cancel || (result == DialogButtons.Yes && !await this.SaveAllFiles()))
                {
                    return true;
                }
            }

            // Show "Closing" dialog
            IDialogReference reference = this._dialogService.ShowDialogAsync<ClosingFilesDialog>(true);
            // The closing dialog is shown without awaiting it; on success it is left open as the
            // window closes, on failure it is closed before the error dialog.
            try
            {
                // The list is copied before Clear so its files can still be unloaded afterwards.
                FileData[] files = this._fileListService.Files.ToArray();

                // Close all opened editors and files
                await this._editorService.CloseAllFiles();
                this._fileListService.Clear();

                // Unload all files
                foreach (FileData file in files)
                {
                    file.Unload();
                }

                // False tells the window it may close.
                return false;
            }
            catch (Exception ex)
            {
                _dialogService.Close(reference);
                await _dialogService.ShowMessageDialog($"Failed to close files: {ex.Message}", StatusType.Error, true);

                return true;
            }
        });

        // Wait blocks the calling thread until the Task.Run body, dialogs included, has finished;
        // an exception escaping that body would surface here wrapped in an AggregateException.
        task.Wait();
        return task.Result;
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        // Unregister file list service events
        _fileListService.SelectionChanged -= this.OnFileListSelectionChanged;

        // Unregister game config service events
        _gameConfigService.CurrentConfigChanged -= this.OnGameConfigChanged;
        // Removing the handlers stops the services from calling back into this instance after
        // disposal.
        _gameConfigService.ReloadRequired -= this.OnGameConfigReloadRequired;

        // Unregister window events
        _windowHandle.WindowClosing -= this.OnWindowClosing;
    }
}
