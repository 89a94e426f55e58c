/*
 * Turns flat file lists into folder trees and back. Wrap builds FolderFileData nodes from each
 * file's directory below rootDir and attaches each file to its deepest folder; BuildMap flattens a
 * tree into a map keyed by internal path. MatchPaths walks a container the same way and pairs disk
 * paths with files that share the relative directory and pass a caller-supplied name test. Folders
 * are skipped as entries; containers are opened like folders only when containerAsFolder is set.
 */
namespace MsbtEditor.Core;

public static class FolderBuilder
{
    public static List<FileData> Wrap(IEnumerable<FileData> files, string rootDir, IFilePathProvider filePathProvider)
    {
        // Forward slashes only, so directory prefixes below can be cut and compared as plain
        // strings against rootDir.
        rootDir = rootDir.Replace('\\', '/');
        var map = new Dictionary<string, FolderFileData>();
        var lone = new List<FileData>();

        foreach (var file in files)
        {
            // Assumes each file's directory starts with rootDir; only the part after that prefix
            // is split into folders.
            var dir = Path.GetDirectoryName(file.InternalFilePath)!.Replace('\\', '/');
            FolderFileData? parent = null;

            // Walks each separator after the root prefix, building one key per level. With rootDir
            // "a" and dir "a/b/c": index 1 finds '/' at 3 giving key "a/b", then no more '/' so
            // index becomes 5 giving key "a/b/c". A file sitting directly in rootDir skips the
            // loop.
            var index = rootDir.Length;
            while (index < dir.Length)
            {
                index = dir.IndexOf('/', index + 1);
                if (index < 0)
                {
                    index = dir.Length;
                }

                var key = dir[..index];
                // An existing folder is reused so files sharing a path end up in one node; descent
                // continues from it.
                if (map.TryGetValue(key, out var child))
                {
                    parent = child;
                    continue;
                }

                var folder = new FolderFileData([], filePathProvider, key);
                map[key] = folder;

                // A new first-level folder has no parent here; it is picked up later by the root
                // selection.
                parent?.Add(folder);
                parent = folder;
            }

            // No folder level below the root, so the file is returned at top level as is.
            if (parent == null)
            {
                lone.Add(file);
            }
            else
            {
                parent.Add(file);
            }
        }

        // Select all folders whose key does not contain a slash
        var roots = new List<FileData>();
        foreach (var (key, folder) in map)
        {
            // Cuts off rootDir and its separator; a key with no slash left is a first-level
            // folder, e.g. "a/b" under root "a" leaves "b".
            if (!key[(rootDir.Length + 1)..].Contains('/'))
            {
                roots.Add(folder);
            }
        }
        // Loose files come after all folders in the returned list.
        roots.AddRange(lone);

        return roots;
    }

    public static Dictionary<string, FileData> BuildMap(IEnumerable<FileData> files, bool containerAsFolder = false)
    {
        var map = new Dictionary<string, FileData>();

        void MapFiles(IEnumerable<FileData> childFiles)
        {
            foreach (var file in childFiles)
            {
                if (file is FolderFileData folder)
                {
                    MapFiles(folder.Children);
                    continue;
                }
                if (containerAsFolder && file is ContainerFileData container)
                {
                    MapFiles(container.Children);
                    continue;
                }
                // Add throws if two files share an internal path.
                map.Add(file.InternalFilePath, file);
            }
        }

        MapFiles(files);
        return map;
    }

    public static Dictionary<string, FileData> MatchPaths(ContainerFileData container, string basePath, IEnumerable<string> filePaths, Func<FileData, string, bool> fileMatch, bool containerAsFolder = false)
    {
        var map = new Dictionary<string, FileData>();
        var filePathArr = filePaths.ToArray();

        void MapFiles(IEnumerable<FileData> childFiles)
        {
            foreach (var file in childFiles)
            {
                if (file is FolderFileData folder)
                {
                    MapFiles(folder.Children);
                    continue;
                }
                if (containerAsFolder && file is ContainerFileData subContainer)
                {
                    MapFiles(subContainer.Children);
                    continue;
                }

                // The file's directory relative to the container's own path, compared against each
                // disk path's directory below basePath.
                var diskDir = Path.GetDirectoryName(Path.GetRelativePath(container.GetFilePath(), file.GetFilePath())) ?? string.Empty;
                foreach (var filePath in filePathArr)
                {
                    var relativePath = Path.GetRelativePath(basePath, filePath);
                    // The first disk path that matches claims the file, and break keeps each file
                    // from being mapped twice; a disk path matching two files makes Add throw.
                    if (Equals(Path.GetDirectoryName(relativePath), diskDir) && fileMatch(file, Path.GetFileName(relativePath)))
                    {
                        map.Add(filePath, file);
                        break;
                    }
                }
            }
        }

        MapFiles(container);
        return map;
    }
}
