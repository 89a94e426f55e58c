namespace MsbtEditor.Core;

/// <summary>
/// Handle of an open dialog.
/// </summary>
public interface IDialogReference
{
    /// <summary>
    /// Closes the dialog without a result.
    /// </summary>
    void Close();

    /// <summary>
    /// Closes the dialog with a result.
    /// </summary>
    void Close(object result);

    /// <summary>
    /// Completes when the dialog closed.
    /// </summary>
    Task WaitForClose();
}

/// <summary>
/// Handle of an open dialog that returns a T.
/// </summary>
public interface IDialogReference<T> : IDialogReference
{
    /// <summary>
    /// The result, once closed.
    /// </summary>
    T? Result { get; }

    /// <summary>
    /// Closes the dialog with a result.
    /// </summary>
    void Close(T? result);

    /// <summary>
    /// Completes with the result when the dialog closed.
    /// </summary>
    Task<T?> WaitForResult();
}
