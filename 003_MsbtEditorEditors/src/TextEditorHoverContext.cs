/*
 * A hover context that returns the word under the cursor already read by the hover provider,
 * without querying the model again; every other member still reads the model through the base
 * class.
 */
using BlazorMonaco;
using BlazorMonaco.Editor;
using MsbtEditor.Core;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;

namespace MsbtEditor.Editors
{
    /// <summary>
    /// Provides context for hovering over text.
    /// </summary>
    public sealed class TextEditorHoverContext : TextEditorContext
    {
        private readonly string _wordAtPosition;

        internal TextEditorHoverContext(TextModel model, Position position, FileData file, string wordAtPosition) :
            base(model, position, file)
        {
            _wordAtPosition = wordAtPosition;
        }

        /// <inheritdoc/>
        public override Task<string> GetWordAtPosition()
        {
            return Task.FromResult(_wordAtPosition);
        }
    }
}
