namespace MsbtEditor.Editors;

/// <summary>
/// Enum for the types of completion item. 
/// </summary>
public enum TextEditorCompletionItemType
{
    /// <summary>
    /// Represents a "Module" completion item.
    /// </summary>
    Module,
    /// <summary>
    /// Represents a "Class" completion item.
    /// </summary>
    Class,
    /// <summary>
    /// Represents a "Struct" completion item.
    /// </summary>
    Struct,
    /// <summary>
    /// Represents an "Interface" completion item.
    /// </summary>
    Interface,
    /// <summary>
    /// Represents a "Type Parameter" completion item.
    /// </summary>
    TypeParameter,
    /// <summary>
    /// Represents a "Field" completion item.
    /// </summary>
    Field,
    /// <summary>
    /// Represents a "Property" completion item.
    /// </summary>
    Property,
    /// <summary>
    /// Represents a "Method" completion item.
    /// </summary>
    Method,
    /// <summary>
    /// Represents an "Event" completion item.
    /// </summary>
    Event,
    /// <summary>
    /// Represents a "Reference" completion item.
    /// </summary>
    Reference,
    /// <summary>
    /// Represents an "Operator" completion item.
    /// </summary>
    Operator,
    /// <summary>
    /// Represents a "Constant" completion item.
    /// </summary>
    Constant,
    /// <summary>
    /// Represents a "Variable" completion item.
    /// </summary>
    Variable,
    /// <summary>
    /// Represents a "Value" completion item.
    /// </summary>
    Value,
    /// <summary>
    /// Represents a "Text" completion item.
    /// </summary>
    Text,
    /// <summary>
    /// Represents a "Keyword" completion item.
    /// </summary>
    Keyword,
    /// <summary>
    /// Represents an "Issue" completion item.
    /// </summary>
    Issue,
    /// <summary>
    /// Represents a "File" completion item.
    /// </summary>
    File,
    /// <summary>
    /// Represents a "Folder" completion item.
    /// </summary>
    Folder,
    /// <summary>
    /// Represents an "Enum Member" completion item.
    /// </summary>
    EnumMember
}
