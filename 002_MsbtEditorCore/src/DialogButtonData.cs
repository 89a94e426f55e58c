/*
 * Immutable description of a dialog button: its label, its color, and the result value it reports
 * when chosen.
 */
namespace MsbtEditor.Core;

public readonly struct DialogButtonData(string label, ColorVariant color, DialogButtons result)
{
    public DialogButtonData(string label, DialogButtons result)
        : this(label, ColorVariant.Primary, result)
    {
    }
    
    /// <summary>
    /// The label is the enum member's name as text, and the color is Primary.
    /// </summary>
    public DialogButtonData(DialogButtons button)
        : this(button.ToString(), ColorVariant.Primary, button)
    {
    }
    
    public DialogButtonData(DialogButtons button, ColorVariant color)
        : this(button.ToString(), color, button)
    {
    }
    
    public string Label { get; } = label;
    public ColorVariant Color { get; } = color;
    public DialogButtons Result { get; } = result;

    /// <summary>
    /// Lets a bare DialogButtons value stand wherever button data is expected, using the
    /// single-argument constructor.
    /// </summary>
    public static implicit operator DialogButtonData(DialogButtons button) => new(button);
}
