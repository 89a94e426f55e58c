using System.Threading.Tasks;

namespace MsbtEditor.Editors
{
    /// <summary>
    /// Provides the text content shown in a text editor.
    /// </summary>
    public interface ITextEditorContent
    {
        /// <summary>
        /// Loads the text content.
        /// </summary>
        Task<string> Load();

        /// <summary>
        /// Saves the given text content.
        /// </summary>
        /// <param name="content">The text content to save.</param>
        Task Save(string content);

        /// <summary>
        /// Gets whether the content cannot be edited.
        /// </summary>
        public bool IsReadOnly => false;
    }
}
