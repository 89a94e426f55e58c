/*
 * Tests how archives are detected and registered and how nested SARC entries are saved, along with
 * the merging of SARC alignment rules and their YAML round trip. Detection writes built bytes to
 * disk and checks which FileData type the factory picks, and registration inspects the service
 * collection from AddProviders directly.
 */
using AeonSake.NintendoTools.FileFormats;
using AeonSake.NintendoTools.FileFormats.Sarc;
using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.App;
using MsbtEditor.Core;
using MsbtEditor.Providers;
using YamlDotNet.Serialization;

namespace MsbtEditor.Tests.Providers.Archives;

public class ArchiveRuleTests
{
    [Theory]
    [InlineData("sarc", typeof(SarcFileData))]
    [InlineData("darc", typeof(DarcFileData))]
    [InlineData("narc", typeof(NarcFileData))]
    [InlineData("rarc", typeof(RarcFileData))]
    [InlineData("arc", typeof(ArcFileData))]
    [InlineData("txt", typeof(SystemFileDataProvider.SystemFileData))]
    public void Detection_PicksTheFormatsFileData(string kind, Type expected)
    {
        using var env = new ArchiveEnvironment();
        var path = Path.Combine(env.Paths.AppRoot, "file");
        // Plain text matches no archive format and falls back to SystemFileData.
        File.WriteAllBytes(path, kind == "txt" ? ArchiveEnvironment.Text : ArchiveEnvironment.Build(kind));

        Assert.IsType(expected, env.Factory.Create(new FileStorageProvider(path)));
    }

    [Fact]
    public void AddProviders_RegistersArchivesTheirConfigsAndTheAlignmentConverter()
    {
        var services = new ServiceCollection().AddProviders();

        foreach (var type in new[] { typeof(SarcFileDataProvider), typeof(DarcFileDataProvider), typeof(NarcFileDataProvider), typeof(RarcFileDataProvider), typeof(ArcFileDataProvider) })
            Assert.Contains(services, service => service.ServiceType == type);
        // Config types are registered as IGameConfigTypeInfo instances, keyed here by name.
        var configs = services.Select(service => service.ImplementationInstance).OfType<IGameConfigTypeInfo>().ToDictionary(info => info.Key, info => info.Type);
        Assert.Equal(typeof(SarcConfig), configs["Sarc"]);
        Assert.Equal(typeof(DarcConfig), configs["Darc"]);
        Assert.Contains(services, service => service.ImplementationType == typeof(AlignmentTableConverter));
    }

    [Fact]
    public async Task NestedSarc_SavesEntryUnderItsOwnName()
    {
        using var env = new ArchiveEnvironment();
        using var inner = new MemoryStream();
        new SarcFileWriter().Write(new SarcFile { Files = [new() { Name = "dir/a.txt", Data = ArchiveEnvironment.Text }] }, inner);
        using var outer = new MemoryStream();
        // The inner SARC sits in the outer one as sub/inner.sarc.
        new SarcFileWriter().Write(new SarcFile { Files = [new() { Name = "sub/inner.sarc", Data = inner.ToArray() }] }, outer);
        var archive = env.Open("sarc", outer.ToArray());
        // InitAll also opens the inner archive, so a.txt can be found.
        await archive.InitAll();

        await archive.Find(file => file.Name == "a.txt")!.Write(new MemoryStream("changed"u8.ToArray()), false);
        await archive.Save();
        await archive.Reload();
        await archive.InitAll();

        Assert.Equal("changed"u8.ToArray(), await ArchiveEnvironment.ReadEntry(archive, "a.txt"));
        // The entry's path runs through the inner archive's name.
        Assert.Equal(archive.GetFilePath() + "/sub/inner.sarc/dir/a.txt", archive.Find(file => file.Name == "a.txt")!.GetFilePath());
    }

    [Fact]
    public void ConfigMerge_OtherWinsPerRule_AndOwnRulesStay()
    {
        var config = new SarcConfig();
        config.Alignment.Add("bin", 8);
        config.Alignment.Add("txt", 4);
        config.Alignment.Add(1u, 16);
        var other = new SarcConfig { CheckAlignment = true, Alignment = { Default = 32 } };
        other.Alignment.Add("bin", 0x80);
        other.Alignment.Add(2u, 0x2000);

        // Values from other win: CheckAlignment becomes true, Default becomes 32, "bin" goes from
        // 8 to 0x80 and hash 2 is added, while "txt" 4 and hash 1 16 stay because other has no
        // rule for them.
        config.Merge(other);

        Assert.True(config.CheckAlignment);
        Assert.Equal(32, config.Alignment.Default);
        Assert.Equal(new Dictionary<string, int> { ["bin"] = 0x80, ["txt"] = 4 }, config.Alignment.Extensions.OrderBy(e => e.Key));
        Assert.Equal(new Dictionary<uint, int> { [1] = 16, [2] = 0x2000 }, config.Alignment.Hashes.OrderBy(e => e.Key));
    }

    [Fact]
    public void AlignmentTable_YamlRoundTrip()
    {
        var table = new AlignmentTable { Default = 8 };
        table.Add(".bflim", 0x80);
        table.Add(0x89ABCDEFu, 0x2000);
        var converter = new AlignmentTableConverter();

        var yaml = new SerializerBuilder().WithTypeConverter(converter).Build().Serialize(table);
        var read = new DeserializerBuilder().WithTypeConverter(converter).Build().Deserialize<AlignmentTable>(yaml);

        // The default, the extension rules and the hash rules all survive serializing and reading
        // back.
        Assert.Equal(8, read.Default);
        Assert.Equal(table.Extensions, read.Extensions);
        Assert.Equal(table.Hashes, read.Hashes);
    }
}
