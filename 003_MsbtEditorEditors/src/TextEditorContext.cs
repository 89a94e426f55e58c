using BlazorMonaco;
using BlazorMonaco.Editor;
using MsbtEditor.Core;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Threading.Tasks;
using Range = BlazorMonaco.Range;

namespace MsbtEditor.Editors
{
    /// <summary>
    /// Contains information on the underlying text editor.
    /// </summary>
    public class TextEditorContext
    {
        /// <summary>
        /// The context is tied to one model and cursor position, fixed when it is created.
        /// </summary>
        private readonly TextModel _model;
        private readonly Position _position;

        internal TextEditorContext(TextModel model, Position position, FileData file)
        {
            _model = model;
            _position = position;
            File = file;
        }

        /// <summary>
        /// Gets the line number of the cursor.
        /// </summary>
        public int LineNumber => _position.LineNumber;

        /// <summary>
        /// Gets the column number of the cursor.
        /// </summary>
        public int Column => _position.Column;

        /// <summary>
        /// Gets the file within this editor.
        /// </summary>
        public FileData File { get; }

        /// <summary>
        /// Gets the word located at the cursor.
        /// </summary>
        public virtual async Task<string> GetWordAtPosition()
        {
            // Returns an empty string, not null, when no word is at the cursor.
            return (await _model.GetWordAtPosition(_position))?.Word ?? string.Empty;
        }

        /// <summary>
        /// Gets the word located before the cursor.
        /// </summary>
        public virtual async Task<string> GetWordUntilPosition()
        {
            return (await _model.GetWordUntilPosition(_position))?.Word ?? string.Empty;
        }

        /// <summary>
        /// Gets the text of the line located before the cursor.
        /// </summary>
        public virtual Task<string> GetLineBeforePosition()
        {
            // Columns start at 1, so this covers the line from its start up to the cursor, without
            // the character at the cursor.
            return _model.GetValueInRange(new Range
            {
                StartLineNumber   = _position.LineNumber,
                StartColumn       = 1,
                EndLineNumber     = _position.LineNumber,
                EndColumn         = _position.Column
            }, EndOfLinePreference.TextDefined);
        }

        /// <summary>
        /// Gets the text of the line located after the cursor.
        /// </summary>
        public virtual Task<string> GetLineAfterPosition()
        {
            // int.MaxValue reaches the end of the line however long it is.
            return _model.GetValueInRange(new Range
            {
                StartLineNumber   = _position.LineNumber,
                StartColumn       = _position.Column,
                EndLineNumber     = _position.LineNumber,
                EndColumn         = int.MaxValue
            }, EndOfLinePreference.TextDefined);
        }

        /// <summary>
        /// Gets the lines above the cursor.
        /// </summary>
        /// <param name="lineCount">The amount of lines before the current position to get.</param>
        public virtual Task<string> GetContentBeforeLine(int lineCount)
        {
            // The range runs from the line above the cursor back by lineCount lines, so its end
            // lies before its start; with the cursor on line 10 and a count of 3 it spans lines 9
            // to 7.
            return _model.GetValueInRange(new Range
            {
                StartLineNumber   = _position.LineNumber - 1,
                StartColumn       = 0,
                EndLineNumber     = _position.LineNumber - lineCount,
                EndColumn         = int.MaxValue
            }, EndOfLinePreference.TextDefined);
        }

        /// <summary>
        /// Gets the lines below the cursor.
        /// </summary>
        /// <param name="lineCount">The amount of lines after the current position to get.</param>
        public virtual Task<string> GetContentAfterLine(int lineCount)
        {
            // With the cursor on line 10 and a count of 3 this spans lines 11 to 13.
            return _model.GetValueInRange(new Range
            {
                StartLineNumber   = _position.LineNumber + 1,
                StartColumn       = 0,
                EndLineNumber     = _position.LineNumber + lineCount,
                EndColumn         = int.MaxValue
            }, EndOfLinePreference.TextDefined);
        }

        /// <summary>
        /// Gets the content of given line in the model.
        /// </summary>
        /// <param name="lineNumber">The line to retrieve the content from.</param>
        public virtual Task<string> GetLineContent(int lineNumber)
        {
            return _model.GetLineContent(lineNumber);
        }

        /// <summary>
        /// Gets the number of lines in the model.
        /// </summary>
        public virtual Task<int> GetLineCount()
        {
            return _model.GetLineCount();
        }
    }
}
