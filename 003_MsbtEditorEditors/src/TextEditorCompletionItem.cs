using System;

namespace MsbtEditor.Editors
{
    /// <summary>
    /// Represents an item that can be proposed in intellisense for text editor.
    /// </summary>
    public sealed class TextEditorCompletionItem
    {
        /// <summary>
        /// Gets the bold label that is presented to the user.
        /// </summary>
        public required string Label { get; init; }

        /// <summary>
        /// Gets the kind of completion item.
        /// </summary>
        public TextEditorCompletionItemType Type { get; init; } = TextEditorCompletionItemType.Property;

        /// <summary>
        /// Gets the short description that precedes the label to provide context such as the
        /// type or description of what is being proposed.
        /// </summary>
        public string? Detail { get; init; }

        /// <summary>
        /// Gets the long markdown text that is shown below the item as documentation for the proposal.
        /// </summary>
        public string? Documentation { get; init; }

        /// <summary>
        /// Gets the text that is inserted into the editor when the item is accepted.
        /// </summary>
        public required string InsertText { get; init; }
    }
}
