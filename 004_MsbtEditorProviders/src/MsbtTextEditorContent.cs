/*
 * Links an MSBT file to the text editor: Load serializes the file's model to text using the config
 * that matches the file's path, and Save parses the text back into a model and stores it.
 */
using System.Threading.Tasks;
using MsbtEditor.Core;
using MsbtEditor.Editors;

namespace MsbtEditor.Providers
{
    internal sealed class MsbtTextEditorContent : ITextEditorContent
    {
        private MsbtFileData _file;
        private IGameConfigProvider<MsbtConfig> _configProvider;

        public MsbtTextEditorContent(MsbtFileData file, IGameConfigProvider<MsbtConfig> configProvider)
        {
            _file = file;
            _configProvider = configProvider;
        }

        public async Task<string> Load()
        {
            var config = _configProvider.CurrentValue.FindMatch(_file.GetFilePath());
            var model = await _file.LoadModel();
            return TextConverter.SerializeMsbt(model, config);
        }

        /// <summary>
        /// Unlike Load, parsing here takes no config.
        /// </summary>
        public async Task Save(string content)
        {
            var model = TextConverter.DeserializeMsbt(content);
            await _file.SaveModel(model);
        }
    }
}
