using AeonSake.Blazor.Icons.Lucide;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.App;

/// <summary>
/// Registers editors and file info for GameConfigFileData during startup.
/// </summary>
internal sealed class GameConfigFileDataProvider
{
    /// <summary>
    /// Registers the editor and icon for GameConfigFileData.
    /// </summary>
    /// <param name="iconProvider">File icon provider to use when building FileInfo instances.</param>
    /// <param name="textEditorProvider">Text editor provider used to register the YAML editor.</param>
    public GameConfigFileDataProvider(IFileIconProvider iconProvider, ITextEditorProvider textEditorProvider)
    {
        // Icon and colour are bound to the GameConfigFileData type, so every config file shares
        // them.
        iconProvider.Register<GameConfigFileData, FileCog>("#6b5bb3");

        // Each file gets its own content wrapper through Factory, and saves go through
        // SaveContent, so validation and the read-only check still apply in the editor.
        textEditorProvider.Register(new TextEditorOptions<GameConfigFileData>()
        {
            DisplayName = "YAML",
            Language = "yaml",
            TabSize = 2,
            Factory = file => new GameConfigEditorContent(file)
        });
    }

    /// <summary>
    /// Text editor content backed by a GameConfigFileData instance.
    /// </summary>
    private class GameConfigEditorContent : ITextEditorContent
    {
        private readonly GameConfigFileData _file;

        public GameConfigEditorContent(GameConfigFileData file)
        {
            _file = file;
        }

        /// <summary>
        /// The editor follows the entry's read-only flag through the file.
        /// </summary>
        public bool IsReadOnly => _file.IsReadOnly;

        public Task<string> Load()
        {
            return _file.LoadContent();
        }

        public Task Save(string content)
        {
            return _file.SaveContent(content);
        }
    }
}
