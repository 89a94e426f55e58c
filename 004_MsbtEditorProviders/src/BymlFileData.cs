/*
 * Loads and saves a BYML model through the base FileData Read and Write callbacks, using the
 * BymlConfig that matches this file's path. On load, when that config has hash names, ReplaceRead
 * walks the node tree and puts the result of BymlHashDictionary.Create in place of each
 * BymlDictionary. On save, ReplaceWrite walks the tree again and passes each BymlHashDictionary
 * through Convert with the same table before the writer runs. Both walks recurse through the same
 * seven container kinds and write each converted child back into its slot; all other nodes come
 * back unchanged.
 */
using AeonSake.NintendoTools.FileFormats.Byml;
using MsbtEditor.Core;

namespace MsbtEditor.Providers;

internal sealed class BymlFileData : FileData
{
    /// <summary>
    /// One reader and one writer are shared by every instance of this class.
    /// </summary>
    private static readonly BymlFileReader Reader = new();
    private static readonly BymlFileWriter Writer = new();

    /// <summary>
    /// CurrentValue is read again inside each load and save, so a config change takes effect on the
    /// next call.
    /// </summary>
    private readonly IGameConfigProvider<BymlConfig> _configProvider;

    public BymlFileData(IGameConfigProvider<BymlConfig> configProvider,
        IStorageProvider storageProvider, ContainerFileData? parent) : base(storageProvider, parent)
    {
        _configProvider = configProvider;
    }

    /// <inheritdoc cref="FileData.Read{T}(Func{Stream,T})"/>
    public Task<BymlFile> LoadModel()
    {
        // The delegate runs against the stream that Read supplies, and its return value becomes
        // the result of the task.
        return Read(stream =>
        {
            // Load file
            var file = Reader.Read(stream);

            // Collect keys
            var config = _configProvider.CurrentValue.FindMatch(GetFilePath());
            // When the matching config has no hash names, the tree is returned exactly as the
            // reader produced it.
            if (config.HashValues.Count > 0)
            {
                // Apply
                file.RootNode = ReplaceRead(file.RootNode, config.HashValues);
            }

            return file;
        });
    }

    /// <inheritdoc cref="FileData.Write(Action{Stream})"/>
    public Task SaveModel(BymlFile file)
    {
        // The config is looked up when the write runs, not when the file was loaded.
        return Write(stream =>
        {
            // Get config
            var config = _configProvider.CurrentValue.FindMatch(GetFilePath());

            // Apply
            if (config.HashValues.Count > 0)
            {
                // This reassigns RootNode on the caller's BymlFile, so saving also changes the
                // model that was passed in.
                file.RootNode = ReplaceWrite(file.RootNode, config.HashValues);
            }

            // Save file
            Writer.Write(file, stream);
        });
    }
    
    /// <summary>
    /// Recursively replaces all hashed maps into remapped hashed maps for reading.
    /// </summary>
    public static IBymlNode ReplaceRead(IBymlNode node, Dictionary<string, string> hashes)
    {
        // Only container nodes are recursed into. A leaf or any other node type matches no case
        // and is returned as it is.
        switch (node)
        {
            case BymlHashMap32 hashMap32:
            {
                foreach (var (key, child) in hashMap32)
                {
                    // Each child is replaced by whatever the recursive call returns, because a
                    // nested dictionary may come back as a different node.
                    hashMap32[key] = ReplaceRead(child, hashes);
                }

                break;
            }
            case BymlHashMap64 hashMap64:
            {
                foreach (var (key, child) in hashMap64)
                {
                    hashMap64[key] = ReplaceRead(child, hashes);
                }

                break;
            }
            case BymlRemappedHashMap32 remappedHashMap32:
            {
                foreach (var (key, child) in remappedHashMap32)
                {
                    remappedHashMap32[key] = ReplaceRead(child, hashes);
                }

                break;
            }
            case BymlRemappedHashMap64 remappedHashMap64:
            {
                foreach (var (key, child) in remappedHashMap64)
                {
                    remappedHashMap64[key] = ReplaceRead(child, hashes);
                }

                break;
            }
            case BymlArray array:
            {
                for (var i = 0; i < array.Count; i++)
                {
                    // Arrays are walked by index, so each element is replaced in its own position.
                    array[i] = ReplaceRead(array[i], hashes);
                }

                break;
            }
            case BymlDictionary dictionary:
            {
                foreach (var (key, child) in dictionary)
                {
                    // Children are converted first, so nested dictionaries are already replaced
                    // before this parent is wrapped.
                    dictionary[key] = ReplaceRead(child, hashes);
                }
                
                // The node itself is replaced here. The caller stores the return value in the
                // parent's slot, or in RootNode at the top.
                node = BymlHashDictionary.Create(dictionary, hashes);
                break;
            }
            case BymlRemappedDictionary remappedDictionary:
            {
                foreach (var (key, child) in remappedDictionary)
                {
                    remappedDictionary[key] = ReplaceRead(child, hashes);
                }

                break;
            }
        }

        // The result is either the original node, with its children updated, or its replacement.
        return node;
    }
    
    /// <summary>
    /// Recursively replaces all hashed dictionaries into hashed maps for writing.
    /// </summary>
    public static IBymlNode ReplaceWrite(IBymlNode node, Dictionary<string, string> hashes)
    {
        switch (node)
        {
            case BymlHashMap32 hashMap32:
            {
                foreach (var (key, child) in hashMap32)
                {
                    hashMap32[key] = ReplaceWrite(child, hashes);
                }

                break;
            }
            case BymlHashMap64 hashMap64:
            {
                foreach (var (key, child) in hashMap64)
                {
                    hashMap64[key] = ReplaceWrite(child, hashes);
                }

                break;
            }
            case BymlRemappedHashMap32 remappedHashMap32:
            {
                foreach (var (key, child) in remappedHashMap32)
                {
                    remappedHashMap32[key] = ReplaceWrite(child, hashes);
                }

                break;
            }
            case BymlRemappedHashMap64 remappedHashMap64:
            {
                foreach (var (key, child) in remappedHashMap64)
                {
                    remappedHashMap64[key] = ReplaceWrite(child, hashes);
                }

                break;
            }
            case BymlArray array:
            {
                for (var i = 0; i < array.Count; i++)
                {
                    array[i] = ReplaceWrite(array[i], hashes);
                }

                break;
            }
            case BymlDictionary dictionary:
            {
                foreach (var (key, child) in dictionary)
                {
                    // Children are converted before the check after the switch, so the work
                    // proceeds bottom-up as it does on load.
                    dictionary[key] = ReplaceWrite(child, hashes);
                }

                break;
            }
            case BymlRemappedDictionary remappedDictionary:
            {
                foreach (var (key, child) in remappedDictionary)
                {
                    remappedDictionary[key] = ReplaceWrite(child, hashes);
                }

                break;
            }
        }

        // The node's own conversion happens last, after its children are done, and its result goes
        // into the parent's slot.
        return node is BymlHashDictionary hashedDictionary ? hashedDictionary.Convert(hashes) : node;
    }
}
