/*
 * Runs the same open, edit, rename, save and reload cases over each archive kind that
 * ArchiveEnvironment builds, plus a damaged copy. For SARC and DARC it also checks the alignment
 * context action, the dialog it opens, the dialog's output for a slow check, and a save that is
 * refused when alignment checking is on. Action registrations and dialogs are read from the Fake
 * call records.
 */
using Bunit;
using MsbtEditor.Core;
using MsbtEditor.Providers;
using MsbtEditor.Providers.Components.Dialogs;

namespace MsbtEditor.Tests.Providers.Archives;

public class ArchiveJobTests
{
    /// <summary>
    /// These are the five archive kinds under test; each one is built with dir/a.txt and b.bin.
    /// </summary>
    public static TheoryData<string> Kinds => new() { "sarc", "darc", "narc", "rarc", "arc" };

    [Theory]
    [MemberData(nameof(Kinds))]
    public async Task Open_ShowsFoldersAndEntries(string kind)
    {
        using var env = new ArchiveEnvironment();
        var archive = env.Open(kind);
        await archive.Init();

        var folder = Assert.IsType<FolderFileData>(archive.Find(file => file.Name == "dir"));
        Assert.Equal("a.txt", Assert.Single(folder.Children).Name);
        // RARC paths add a root folder between the archive and its entries.
        Assert.Equal(archive.GetFilePath() + (kind == "rarc" ? "/root" : "") + "/dir/a.txt", folder.Children[0].GetFilePath());
        Assert.Equal(ArchiveEnvironment.Text, await ArchiveEnvironment.ReadEntry(archive, "a.txt"));
        Assert.Equal(ArchiveEnvironment.Binary, await ArchiveEnvironment.ReadEntry(archive, "b.bin"));
    }

    [Theory]
    [MemberData(nameof(Kinds))]
    public async Task ChangeEntry_SaveAndReload_ShowsChange(string kind)
    {
        using var env = new ArchiveEnvironment();
        var archive = env.Open(kind);
        await archive.Init();

        await archive.Find(file => file.Name == "a.txt")!.Write(new MemoryStream("changed"u8.ToArray()), true);
        Assert.True(archive.IsModified);
        await archive.Save();
        await archive.Reload();

        Assert.Equal("changed"u8.ToArray(), await ArchiveEnvironment.ReadEntry(archive, "a.txt"));
        Assert.Equal(ArchiveEnvironment.Binary, await ArchiveEnvironment.ReadEntry(archive, "b.bin"));
    }

    [Theory]
    [MemberData(nameof(Kinds))]
    public async Task RenameEntry_IsSavedUnderNewName(string kind)
    {
        using var env = new ArchiveEnvironment();
        var archive = env.Open(kind);
        await archive.Init();

        await archive.Find(file => file.Name == "a.txt")!.Rename("c.txt");
        await archive.Save();
        await archive.Reload();

        Assert.Null(archive.Find(file => file.Name == "a.txt"));
        Assert.Equal(ArchiveEnvironment.Text, await ArchiveEnvironment.ReadEntry(archive, "c.txt"));
    }

    [Theory]
    [MemberData(nameof(Kinds))]
    public async Task DamagedArchive_FailsToLoad(string kind)
    {
        using var env = new ArchiveEnvironment();
        // Truncating a built archive to its first 0x18 bytes makes it unreadable.
        var archive = env.Open(kind, ArchiveEnvironment.Build(kind)[..0x18]);

        await Assert.ThrowsAnyAsync<Exception>(archive.Init);
    }

    [Theory]
    [InlineData("sarc")]
    [InlineData("darc")]
    public async Task CheckAlignmentAction_ShowsDialogThatFindsMisalignedEntry(string kind)
    {
        using var env = new ArchiveEnvironment();
        var archive = env.Open(kind);
        // This finds the context-action registration recorded for this archive's type; its first
        // argument is the delegate that fills a collection of actions.
        var (_, args) = ((Fake<IFileBrowserContextActionProvider>)(object)env.Actions).Calls.Single(call => call.Method.GetGenericArguments()[0] == archive.GetType());
        var actions = new ContextActionCollection();
        ((Delegate)args[0]!).DynamicInvoke(actions, archive);

        await actions["aligned-container"].Actions.Single(action => action.Label == "Check Alignment").OnClick!();

        // The action shows exactly one dialog, of type AlignmentCheckDialog, with the archive as
        // its File parameter.
        var dialog = ((Fake<IDialogService>)(object)env.Dialogs).Calls.Single();
        Assert.Equal(typeof(AlignmentCheckDialog), dialog.Method.GetGenericArguments()[0]);
        Assert.Same(archive, ((DialogParameters)dialog.Args[0]!)["File"]);
        var infos = await ((IAlignedContainerFileData)archive).CheckAlignment();
        // In the built archive b.bin is misaligned and a.txt is aligned.
        Assert.False(infos.Single(info => info.Name.EndsWith("b.bin")).IsValid);
        Assert.True(infos.Single(info => info.Name.EndsWith("a.txt")).IsValid);
    }

    [Fact]
    public void CheckAlignmentDialog_ShowsTheResultOfACheckThatTakesAWhile()
    {
        using var env = new ArchiveEnvironment();
        using var context = new BunitContext();

        // SlowCheck delays the result by 100 ms, so the dialog must show it once it arrives rather
        // than only at first render.
        var dialog = context.Render<AlignmentCheckDialog>(p => p.Add(d => d.File, new SlowCheck((IAlignedContainerFileData)env.Open("sarc"))));

        dialog.WaitForAssertion(() => Assert.Contains("1 / 2 alignments match.", dialog.Markup));
    }

    private sealed class SlowCheck(IAlignedContainerFileData archive) : IAlignedContainerFileData
    {
        public async Task<List<AeonSake.NintendoTools.FileFormats.AlignmentInfo>> CheckAlignment()
        {
            await Task.Delay(100);
            return await archive.CheckAlignment();
        }
    }

    [Theory]
    [InlineData("sarc")]
    [InlineData("darc")]
    public async Task Save_WithCheckAlignment_RefusesMisalignedArchive(string kind)
    {
        using var env = new ArchiveEnvironment(checkAlignment: true);
        var archive = env.Open(kind);
        await archive.Init();
        var before = await File.ReadAllBytesAsync(archive.InternalFilePath);

        await archive.Find(file => file.Name == "a.txt")!.Write(new MemoryStream("changed"u8.ToArray()), false);

        // With alignment checking on, the misaligned archive cannot be saved, and the file on disk
        // stays byte for byte as before.
        await Assert.ThrowsAsync<InvalidDataException>(archive.Save);
        Assert.Equal(before, await File.ReadAllBytesAsync(archive.InternalFilePath));
    }
}
