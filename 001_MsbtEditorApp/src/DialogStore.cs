/*
 * Keeps the open dialog models in insertion order and raises DialogsChanged after each add or
 * successful remove, so listeners can refresh. Enumeration walks the live list.
 */
using MsbtEditor.Core;

namespace MsbtEditor.App;

internal sealed class DialogStore : IDialogStore
{
    private readonly List<DialogModel> _models = [];

    public event EventHandler? DialogsChanged;

    public void Add(DialogModel model)
    {
        // Nothing checks for duplicates, so the same model can be added twice.
        _models.Add(model);
        DialogsChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Remove(DialogModel model)
    {
        // Remove takes out only the first match, and an absent model raises no event.
        if (_models.Remove(model)) {
            DialogsChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public IEnumerator<DialogModel> GetEnumerator()
    {
        return _models.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
