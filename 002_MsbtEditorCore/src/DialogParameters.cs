/*
 * A string-keyed dictionary of named values passed to a dialog, given its own type name.
 */
namespace MsbtEditor.Core;

public sealed class DialogParameters: Dictionary<string, object>
{
}
