/*
 * Checks that FileDataFactory offers a file's content to the registered providers in registration
 * order, stops at the first one that takes it, and falls back to the system file provider when
 * none does. Each test provider writes its letter into a shared singleton list, which the test
 * then compares with the expected order.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using MsbtEditor.App;
using MsbtEditor.Core;

namespace MsbtEditor.Tests.App;

public sealed class FileDataFactoryTests
{
    /// <summary>
    /// Rows traced: "AAAA" is taken by A, so B is never asked; "BBBB" is refused by A and then
    /// taken by B; "ZZZZ" is refused by both and becomes a SystemFileData.
    /// </summary>
    [Theory]
    [InlineData("AAAA", "A", new[] { "A" })]
    [InlineData("BBBB", "B", new[] { "A", "B" })]
    [InlineData("ZZZZ", null, new[] { "A", "B" })]
    public void Create_AsksTheProvidersInRegistrationOrder_AndFallsBackToASystemFile(string content, string? taker, string[] asked)
    {
        var services = new ServiceCollection();
        // One list shared by both providers and the test, filled in the order the factory asks
        // them.
        services.AddSingleton<List<string>>();
        services.AddProvider<ProviderA>();
        services.AddProvider<ProviderB>();
        services.AddProvider<SystemFileDataProvider>();
        services.AddScoped<IFileDataFactory, FileDataFactory>();
        using var scope = services.BuildServiceProvider().CreateScope();

        var file = scope.ServiceProvider.GetRequiredService<IFileDataFactory>()
            .Create(new VirtualFileStorageProvider("test.bin", Encoding.ASCII.GetBytes(content)));

        Assert.Equal(asked, scope.ServiceProvider.GetRequiredService<List<string>>());
        if (taker == null)
            Assert.IsType<SystemFileDataProvider.SystemFileData>(file);
        else
            Assert.Equal(taker, Assert.IsType<TakenFile>(file).Taker);
    }

    /// <summary>
    /// Takes content starting with four of its letter; reads the magic, so the stream moves on.
    /// </summary>
    private abstract class MagicProvider(string letter, List<string> asked) : IFileDataProvider
    {
        public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
        {
            asked.Add(letter);
            var magic = new byte[4];
            // Reading the magic moves the stream by four bytes. The four-byte "BBBB" row only
            // passes if B also gets the content from its start, otherwise ReadExactly would hit
            // the end of the stream.
            stream.ReadExactly(magic);
            // The expected magic repeats the provider's letter four times, so "B" expects "BBBB".
            file = Encoding.ASCII.GetString(magic) == new string(letter[0], 4) ? new TakenFile(provider, letter) : null;
            return file != null;
        }
    }

    private sealed class ProviderA(List<string> asked) : MagicProvider("A", asked);

    private sealed class ProviderB(List<string> asked) : MagicProvider("B", asked);

    private sealed class TakenFile(IStorageProvider provider, string taker) : FileData(provider)
    {
        public string Taker { get; } = taker;
    }
}
