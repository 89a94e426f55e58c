namespace MsbtEditor.Core;

/// <summary>
/// Folder: either one on disk whose files are listed through a factory on Init, or one built from
/// given children, such as a directory inside an archive.
/// </summary>
public sealed class FolderFileData : ContainerFileData
{
    private readonly IFileDataFactory? _fileDataFactory;
    private readonly IFilePathProvider _filePathProvider;

    /// <summary>
    /// Folder on disk; Init lists every file below it, subfolders included.
    /// </summary>
    public FolderFileData(IFileDataFactory fileDataFactory, IFilePathProvider filePathProvider, string folderPath)
        : base(filePathProvider, new FolderStorageProvider(folderPath, false), null)
    {
        _fileDataFactory = fileDataFactory;
        _filePathProvider = filePathProvider;
    }

    /// <summary>
    /// Folder holding the given children.
    /// </summary>
    public FolderFileData(IEnumerable<FileData> children, IFilePathProvider filePathProvider, string folderPath, bool isVirtual = true, ContainerFileData? parent = null)
        : base(filePathProvider, new FolderStorageProvider(folderPath, isVirtual), parent)
    {
        _filePathProvider = filePathProvider;
        foreach (var child in children)
            Add(child);
    }

    /// <summary>
    /// Adds a child to the folder.
    /// </summary>
    public void Add(FileData file) => Attach(file);

    /// <inheritdoc />
    protected override Task<List<FileData>> LoadChildren()
    {
        // A folder built from children keeps them.
        if (_fileDataFactory == null)
            return Task.FromResult(Children.ToList());

        var files = Directory.EnumerateFiles(InternalFilePath, "*", SearchOption.AllDirectories)
            .Select(path => _fileDataFactory.Create(new FileStorageProvider(path)));
        return Task.FromResult(FolderBuilder.Wrap(files, InternalFilePath, _filePathProvider));
    }

    /// <inheritdoc />
    protected override Task InternalSave() => Task.CompletedTask;
}
