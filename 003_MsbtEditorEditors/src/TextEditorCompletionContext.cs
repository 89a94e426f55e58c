using BlazorMonaco;
using BlazorMonaco.Editor;
using MsbtEditor.Core;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;

namespace MsbtEditor.Editors
{
    /// <summary>
    /// Provides context on the state of the editor for completing.
    /// </summary>
    public sealed class TextEditorCompletionContext : TextEditorContext
    {
        /// <summary>
        /// These values are captured once at request time and returned from the overrides, so the
        /// provider sees the text as it stood when completion was asked for, without further calls
        /// into the model.
        /// </summary>
        private readonly string _wordUntilPosition;
        private readonly string _lineBeforePosition;

        /// <summary>
        /// Creates a new instance of <see cref="TextEditorCompletionContext"/>.
        /// </summary>
        internal TextEditorCompletionContext(TextModel model, Position position, FileData file, string triggerCharacter,
                                             string wordUntilPosition, string lineBeforePosition) :
            base(model, position, file)
        {
            // The trigger may be a character the user typed or one found just before the cursor on
            // a manual invoke.
            TriggerCharacter = triggerCharacter;
            _wordUntilPosition = wordUntilPosition;
            _lineBeforePosition = lineBeforePosition;
        }

        /// <summary>
        /// Gets the character that triggered the proposal of additions to the editor.
        /// </summary>
        public string TriggerCharacter { get; }

        /// <inheritdoc/>
        public override Task<string> GetWordUntilPosition()
        {
            return Task.FromResult(_wordUntilPosition);
        }

        /// <inheritdoc/>
        public override Task<string> GetLineBeforePosition()
        {
            return Task.FromResult(_lineBeforePosition);
        }
    }
}
