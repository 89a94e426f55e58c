namespace MsbtEditor.App;

/// <summary>
/// The dialogs currently shown.
/// </summary>
public interface IDialogStore : IEnumerable<DialogModel>
{
    /// <summary>
    /// Raised when a dialog is added or removed.
    /// </summary>
    event EventHandler? DialogsChanged;

    /// <summary>
    /// Shows a dialog.
    /// </summary>
    void Add(DialogModel model);

    /// <summary>
    /// Removes a shown dialog.
    /// </summary>
    void Remove(DialogModel model);
}
