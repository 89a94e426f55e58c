using AeonSake.BinaryTools.Converters;
using AeonSake.Blazor.Icons;
using AeonSake.NintendoTools.FileFormats.Byml;
using AeonSake.NintendoTools.Hashing;
using MsbtEditor.Core;
using MsbtEditor.Editors;
using MsbtEditor.Providers;

namespace MsbtEditor.Tests.Providers.Byml;

/// <summary>
/// Game config with one BYML config section, as the provider reads it.
/// </summary>
internal sealed class TestBymlConfigProvider : IGameConfigProvider<BymlConfig>
{
    public TestBymlConfigProvider(params string[] hashes)
    {
        var config = new BymlConfig { Hashes = [..hashes] };
        config.Validate(string.Empty);
        CurrentValue = new SingleOrArray<BymlConfig>(config);
    }

    public SingleOrArray<BymlConfig> CurrentValue { get; }

    public event EventHandler? ConfigChanged { add { } remove { } }

    public void Dispose()
    {
    }
}

/// <summary>
/// Keeps the text editors and icon that a provider registers.
/// </summary>
internal sealed class TestEditorProvider : ITextEditorProvider, IFileIconProvider
{
    public List<TextEditorOptions> Editors { get; } = [];

    public void Register<T>(TextEditorOptions<T> options) where T : FileData => Editors.Add(options);

    public bool HasFactory<T>() where T : FileData => Editors.Count > 0;

    public IReadOnlyCollection<IEditorFactory> GetFactories<T>() where T : FileData => [];

    public void Register<T>(IIconBuilder builder) where T : FileData
    {
    }

    public IIconBuilder GetIcon<T>(T file) where T : FileData => throw new NotSupportedException();

    public IIconBuilder GetDefaultIcon() => throw new NotSupportedException();

    /// <summary>
    /// The content of the editor with the display name, as the editor opens it for the file.
    /// </summary>
    public ITextEditorContent Content(string displayName, BymlFileData file)
        => ((TextEditorOptions<BymlFileData>)Editors.Single(editor => editor.DisplayName == displayName)).Factory(file);
}

/// <summary>
/// BYML files made in memory for the tests.
/// </summary>
internal static class BymlTestFiles
{
    /// <summary>
    /// Key name listed in the test game config.
    /// </summary>
    public const string HashedName = "ActorName";

    /// <summary>
    /// The key text a BYML file holds for a hashed name.
    /// </summary>
    public static string Hash(string name) => HexConverter.ToString(new Crc32Hash().Compute(name)).TrimStart('0');

    /// <summary>
    /// A dictionary root holding a string, a number, an array and a dictionary with a hashed key.
    /// </summary>
    public static BymlFile Sample() => new()
    {
        RootNode = new BymlDictionary
        {
            ["name"] = new BymlStringValue { Value = "Mario" },
            ["count"] = new BymlInt32Value { Value = 3 },
            ["list"] = new BymlArray { new BymlBoolValue { Value = true }, new BymlNullValue() },
            ["params"] = new BymlDictionary { [Hash(HashedName)] = new BymlSingleValue { Value = 1.5f } },
        },
    };

    /// <summary>
    /// Opens the file through the BYML provider, with the hashed name in the game config.
    /// </summary>
    public static BymlFileData Open(BymlFile file, TestEditorProvider? editors = null)
    {
        using var stream = new MemoryStream();
        new BymlFileWriter().Write(file, stream);
        editors ??= new TestEditorProvider();
        var provider = new BymlFileDataProvider(new TestBymlConfigProvider(HashedName), editors, editors);
        Assert.True(provider.TryParse(new MemoryStream(stream.ToArray()),
            new VirtualFileStorageProvider("test.byml", stream.ToArray()), null!, null, out var data));
        return (BymlFileData)data;
    }

    /// <summary>
    /// The stored bytes of the file.
    /// </summary>
    public static async Task<byte[]> Bytes(FileData file)
    {
        using var stream = new MemoryStream();
        await file.Read(stream, true);
        return stream.ToArray();
    }
}
