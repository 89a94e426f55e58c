/*
 * Checks that FolderBuilder.Wrap nests loose files under folder nodes for their directories below
 * a root, that BuildMap indexes every leaf by internal path, and that MatchPaths pairs outside
 * paths with wrapped files through a caller-given test.
 */
using MsbtEditor.Core;

namespace MsbtEditor.Tests.Core;

public class FolderBuilderTests
{
    [Fact]
    public void Wrap_BuildMap_MatchPaths_FollowDirectories()
    {
        using var paths = new TempPathProvider();
        // Backslashes become slashes so that the expected path, built below with '/', matches on
        // every platform.
        var root = paths.AppRoot.Replace('\\', '/');
        FileData Entry(string relative) => new TestLeafFile(new FileStorageProvider(Path.Combine(root, relative), true));
        var x = Entry("a/b/x.msbt");
        var y = Entry("a/y.msbt");
        var z = Entry("z.msbt");

        var roots = FolderBuilder.Wrap([x, y, z], root, paths);

        var a = Assert.IsType<FolderFileData>(roots[0]);
        Assert.Same(z, roots[1]);
        Assert.Equal(2, a.Children.Count);
        Assert.Equal(root + "/a/b/x.msbt", x.GetFilePath());

        var map = FolderBuilder.BuildMap(roots);

        Assert.Equal(3, map.Count);
        Assert.Same(x, map[x.InternalFilePath]);

        using var container = new FolderFileData(roots, paths, root);
        // y lives under a/, so /in/y.msbt finds no file and only two paths are paired.
        var match = FolderBuilder.MatchPaths(container, "/in", ["/in/a/b/x.msbt", "/in/y.msbt", "/in/z.msbt"], (file, name) => file.Name == name);

        Assert.Equal(2, match.Count);
        Assert.Same(x, match["/in/a/b/x.msbt"]);
        Assert.Same(z, match["/in/z.msbt"]);
    }
}
