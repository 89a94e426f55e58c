/*
 * Describes syntax-highlighting rules as objects that serialize to compact JSON arrays.
 * TextEditorTokenProvider holds keyword, operator and bracket tables plus named lists of
 * TextEditorTokenMatch rules, each pairing a regex with the TextEditorTokenType values its matches
 * produce. Both converters only write: Read throws NotSupportedException, so these types can be
 * emitted as JSON but never parsed back.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MsbtEditor.Editors;

[JsonConverter(typeof(TextEditorBracketPairTokenConverter))]
public sealed class TextEditorBracketPairToken : TextEditorBracketPair
{
    public TextEditorBracketPairToken() { }

    /// <summary>
    /// SetsRequiredMembers lets this constructor satisfy the required TokenClass; the parameterless
    /// one needs an object initializer instead.
    /// </summary>
    [SetsRequiredMembers]
    public TextEditorBracketPairToken(string open, string close, string tokenClass)
        : base(open, close)
    {
        TokenClass = tokenClass;
    }

    public required string TokenClass { get; init; }
}

internal sealed class TextEditorBracketPairTokenConverter : JsonConverter<TextEditorBracketPairToken>
{
    public override TextEditorBracketPairToken Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => throw new NotSupportedException();

    /// <summary>
    /// Emits a three-element array of open, close and token class, for example ["{", "}",
    /// "delimiter.curly"], instead of an object.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, TextEditorBracketPairToken value, JsonSerializerOptions options)
    {
        writer.WriteStartArray();
        writer.WriteStringValue(value.Open);
        writer.WriteStringValue(value.Close);
        writer.WriteStringValue(value.TokenClass);
        writer.WriteEndArray();
    }
}

[JsonConverter(typeof(TextEditorTokenMatchConverter))]
public sealed class TextEditorTokenMatch
{
    public TextEditorTokenMatch(
        [StringSyntax(StringSyntaxAttribute.Regex)] string regex,
        params IEnumerable<TextEditorTokenType> tokens)
    {
        Match = regex;
        Tokens = tokens;
    }

    /// <summary>
    /// Builds a rule with no tokens, which the converter writes as a one-element array holding only
    /// the regex.
    /// </summary>
    public TextEditorTokenMatch(
        [StringSyntax(StringSyntaxAttribute.Regex)] string match)
        : this(match, Array.Empty<TextEditorTokenType>())
    {
    }

    [StringSyntax(StringSyntaxAttribute.Regex)]
    public string Match { get; }
    public IEnumerable<TextEditorTokenType> Tokens { get; }
}

internal sealed class TextEditorTokenMatchConverter : JsonConverter<TextEditorTokenMatch>
{
    public override TextEditorTokenMatch Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => throw new NotSupportedException();

    public override void Write(Utf8JsonWriter writer, TextEditorTokenMatch value, JsonSerializerOptions options)
    {
        // A group in the regex puts the tokens in a nested array: "(\w+)(=)" with key and operator
        // gives [regex, ["key", "operator"]], while "\d+" with number gives [regex, "number"].
        var useArray = CheckForGroup(value.Match);
        writer.WriteStartArray();
        writer.WriteStringValue(value.Match);
        if (useArray)
        {
            writer.WriteStartArray();
        }
        foreach (var token in value.Tokens)
        {
            // Tokens without Bracket or Next are written as a bare string; the rest go through the
            // serializer with the same options and come out as objects.
            if (token.IsSimpleType)
            {
                writer.WriteStringValue(token.Token);
                continue;
            }
            JsonSerializer.Serialize(writer, token, options);
        }
        if (useArray)
        {
            writer.WriteEndArray();
        }
        writer.WriteEndArray();
    }

    /// <summary>
    /// Returns true at the first '(' that has no backslash directly before it: "a(b)" gives true,
    /// while "\(a\)" gives false once both escaped parentheses are skipped.
    /// </summary>
    private static bool CheckForGroup(string match)
    {
        var startIndex = 0;
        while (true)
        {
            var index = match.IndexOf('(', startIndex);
            if (index < 0)
            {
                return false;
            }
            // Index 0 has no preceding character, so a leading '(' always counts as a group.
            if (index == 0 || match[index - 1] != '\\')
            {
                return true;
            }
            startIndex = index + 1;
        }
    }
}

public sealed class TextEditorTokenProvider
{
    public string? DefaultToken { get; init; }
    public bool? IgnoreCase { get; init; }
    /// <summary>
    /// Defaults to an empty dictionary, so a provider built without rules still has a non-null
    /// Tokenizer.
    /// </summary>
    public Dictionary<string, TextEditorTokenMatch[]> Tokenizer { get; init; } = [];
    public string[]? Keywords { get; init; }
    public string[]? TypeKeywords { get; init; }
    public string[]? Operators { get; init; }
    [StringSyntax(StringSyntaxAttribute.Regex)]
    public string? Symbols { get; init; }
    [StringSyntax(StringSyntaxAttribute.Regex)]
    public string? Escapes { get; init; }
    public TextEditorBracketPairToken[]? Brackets { get; init; }
}

public sealed class TextEditorTokenType
{
    public TextEditorTokenType() { }

    [SetsRequiredMembers]
    public TextEditorTokenType(string token)
    {
        Token = token;
    }

    [SetsRequiredMembers]
    public TextEditorTokenType(string token, string next)
    {
        Token = token;
        Next = next;
    }

    [SetsRequiredMembers]
    public TextEditorTokenType(string token, string bracket, string next)
    {
        Token = token;
        Bracket = bracket;
        Next = next;
    }

    public required string Token { get; init; }
    public string? Bracket { get; init; }
    public string? Next { get; init; }
    internal bool IsSimpleType => Bracket is null && Next is null;

    /// <summary>
    /// Lets plain strings stand in for token types, so new TextEditorTokenMatch(@"\d+", "number")
    /// compiles through the params parameter.
    /// </summary>
    public static implicit operator TextEditorTokenType(string token) => new(token);
}
