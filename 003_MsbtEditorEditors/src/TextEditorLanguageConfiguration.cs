namespace MsbtEditor.Editors
{
    /// <summary>
    /// A pair of opening and closing brackets.
    /// </summary>
    public class TextEditorBracketPair
    {
        /// <summary>
        /// Creates a new instance of <see cref="TextEditorBracketPair"/>.
        /// </summary>
        public TextEditorBracketPair() {}

        /// <summary>
        /// Creates a new instance of <see cref="TextEditorBracketPair"/> with the given brackets.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
        public TextEditorBracketPair(string open, string close)
        {
            Open  = open;
            Close = close;
        }

        /// <summary>
        /// Gets the opening bracket.
        /// </summary>
        public required string Open { get; init; }

        /// <summary>
        /// Gets the closing bracket.
        /// </summary>
        public required string Close { get; init; }
    }

    /// <summary>
    /// The configuration of a text editor language.
    /// </summary>
    public sealed class TextEditorLanguageConfiguration
    {
        /// <summary>
        /// Left unset this is null.
        /// </summary>
        public TextEditorBracketPair[] AutoClosingPairs { get; init; }
    }
}
