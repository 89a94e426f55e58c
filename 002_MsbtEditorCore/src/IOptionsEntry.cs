using MsbtEditor.Core.Components.Options;

namespace MsbtEditor.Core;

/// <summary>
/// One entry of a settings section.
/// </summary>
public interface IOptionsEntry
{
    /// <summary>
    /// Label of the entry.
    /// </summary>
    string Title { get; }

    /// <summary>
    /// Optional help text below the label.
    /// </summary>
    string? Description { get; }

    /// <summary>
    /// Component that renders and edits the entry.
    /// </summary>
    TypeWrapper<IOptionsComponent> Component { get; }
}

/// <summary>
/// A settings entry holding a value of type T.
/// </summary>
public interface IOptionsEntry<T> : IOptionsEntry
{
    /// <summary>
    /// Reads the current value.
    /// </summary>
    Func<T> GetValue { get; }

    /// <summary>
    /// Stores a new value.
    /// </summary>
    Action<T> SetValue { get; }
}
