using AeonSake.BinaryTools.Converters;
using AeonSake.NintendoTools.FileFormats.Byml;
using AeonSake.NintendoTools.Hashing;
using MsbtEditor.Providers;

namespace MsbtEditor.Tests.Providers.Byml;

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
        var config = new BymlConfig { Hashes = [HashedName] };
        config.Validate(string.Empty);
        return TestEditorProvider.Open<BymlFileData>(editors => new BymlFileDataProvider(new FixedConfigProvider<BymlConfig>(config), editors, editors),
            "test.byml", stream.ToArray(), editors).File;
    }
}
