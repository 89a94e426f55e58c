/*
 * Holds text editor preferences: the tokenization line limit defaults to 20,000, and every display
 * toggle starts off until set.
 */
namespace MsbtEditor.Editors;

internal sealed class TextEditorSettings
{
    public int MaxTokenizationLineLength { get; set; } = 20_000;

    // Display
    public bool ShowWhitespace { get; set; }
    public bool ShowNewLines { get; set; }
    public bool WordWrap { get; set; }
    public bool AutoCollapseOnFileOpen { get; set; }
}
