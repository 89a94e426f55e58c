using Microsoft.AspNetCore.Components;

namespace MsbtEditor.Core.Components.Dialogs.Base;

/// <summary>
/// Base of dialog components: closes the dialog through the reference the dialog host cascades.
/// </summary>
public abstract class DialogBase : ComponentBase
{
    /// <summary>
    /// Handle of the shown dialog, cascaded by the dialog host.
    /// </summary>
    [CascadingParameter]
    protected IDialogReference? Dialog { get; set; }

    /// <summary>
    /// Closes the dialog without a result.
    /// </summary>
    protected void Close() => Dialog?.Close();

    /// <summary>
    /// Closes the dialog with a result.
    /// </summary>
    protected void Close(object result) => Dialog?.Close(result);
}
