using MsbtEditor.Core;

namespace MsbtEditor.App;

/// <summary>
/// File data for game configuration files (ProjectConfig, KeyValueSettings, etc.).
/// Pass-through to the underlying file stream with YAML validation on save.
/// </summary>
internal sealed class GameConfigFileData : FileData
{
    private readonly IGameConfigEntry _entry;
    private readonly Func<string, Task<GameConfig>> _validate;
    private readonly Action<GameConfig> _afterWrite;

    public GameConfigFileData(
        IStorageProvider storageProvider,
        IGameConfigEntry entry,
        Func<string, Task<GameConfig>> validate,
        Action<GameConfig> afterWrite)
        : base(storageProvider)
    {
        _entry = entry;
        _validate = validate;
        _afterWrite = afterWrite;
    }

    /// <summary>
    /// Read-only state is read from the entry on each access, never copied at construction.
    /// </summary>
    public override bool IsReadOnly => _entry.ReadOnly;

    /// <summary>
    /// Gets the underlying game config entry.
    /// </summary>
    public IGameConfigEntry Entry => _entry;

    /// <summary>
    /// Loads the file content as raw text.
    /// </summary>
    public Task<string> LoadContent()
    {
        return Read(async stream =>
        {
            using var reader = new StreamReader(stream);
            return await reader.ReadToEndAsync();
        });
    }

    /// <summary>
    /// Validates the YAML content and saves it to the file stream.
    /// </summary>
    public Task SaveContent(string content)
    {
        return Write(async stream =>
        {
            // A read-only entry returns here without validating, writing or calling the
            // after-write callback.
            if (_entry.ReadOnly)
                return;

            // Validate YAML before saving
            var config = await _validate(content);

            // Validation runs before the writer is created, so a validator exception ends the save
            // before any text is written or the caller is notified.
            await using (var writer = new StreamWriter(stream))
                await writer.WriteAsync(content);

            // Notify caller that the file was written
            _afterWrite(config);
        });
    }
}
