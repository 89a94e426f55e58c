using MsbtEditor.Core;

namespace MsbtEditor.Tests.Core;

/// <summary>
/// Temporary folders for the tests, all below one root that is deleted on dispose.
/// </summary>
internal sealed class TempPathProvider : IFilePathProvider
{
    public string AppRoot { get; } = Directory.CreateTempSubdirectory("corea").FullName;
    public string SettingsFile => Path.Combine(AppRoot, "settings.json");
    public string LogsFolder => AppRoot;
    public DirectoryInfo CreateTempDir() => Directory.CreateDirectory(Path.Combine(AppRoot, Guid.NewGuid().ToString("N")));
    public void Dispose() => Directory.Delete(AppRoot, true);
}

/// <summary>
/// Plain file that logs its name when saved.
/// </summary>
internal sealed class TestLeafFile(IStorageProvider provider, List<string>? saveLog = null) : FileData(provider)
{
    public override Task Save()
    {
        saveLog?.Add(Name);
        return base.Save();
    }
}

/// <summary>
/// Creates a TestLeafFile for every storage and counts them.
/// </summary>
internal sealed class TestLeafFactory : IFileDataFactory
{
    public int Created;

    public FileData Create(IStorageProvider provider, ContainerFileData? parent = null)
    {
        Interlocked.Increment(ref Created);
        return new TestLeafFile(provider);
    }
}
