namespace MsbtEditor.App;

/// <summary>
/// Provides initialization data such as the file paths passed to the application.
/// </summary>
internal interface IInitializationDataProvider
{
    /// <summary>
    /// Dequeue and return the next available <see cref="InitializationData"/>.
    /// Returns a new empty instance if none are available.
    /// </summary>
    InitializationData Get();
}
