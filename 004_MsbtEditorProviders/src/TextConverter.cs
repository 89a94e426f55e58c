/*
 * Turns an MsbtFile into the editor's plain-text form and parses that form back. SerializeMsbt
 * writes the header fields first, then the fields, attributes and text of each message.
 * DeserializeMsbt walks the text line by line with an integer state and fills a new MsbtFile.
 * IsDelimiter and the "{{" "}}" wrapping let message text contain lines equal to "---" without
 * ending the message.
 */
using System.Globalization;
using System.Text;
using AeonSake.NintendoTools.FileFormats.Msbt;
using ValueType = AeonSake.NintendoTools.FileFormats.Msbp.ValueType;

namespace MsbtEditor.Providers;

/// <summary>
/// Converts MSBT files to editable text and back: a "%%%" block of header fields, then per message a
/// "---" block of "name: value" lines followed by the message text. Text lines that read as a
/// block delimiter are wrapped in "{{" and "}}".
/// </summary>
internal static class TextConverter
{
    private const string HeaderDelimiter = "%%%";
    private const string MessageDelimiter = "---";
    private const string AttributeKey = "attribute";

    /// <summary>
    /// Writes the file as text; string attributes of the config are quoted.
    /// </summary>
    public static string SerializeMsbt(MsbtFile model, MsbtConfig config)
    {
        var sb = new StringBuilder();
        sb.Append(HeaderDelimiter).Append('\n');
        sb.Append("Version: ").Append(model.Version).Append('\n');
        sb.Append("EncodingType: ").Append(model.EncodingType).Append('\n');
        sb.Append("BigEndian: ").Append(model.BigEndian ? "true" : "false").Append('\n');
        sb.Append("LabelGroups: ").Append(model.LabelGroups).Append('\n');
        sb.Append("HasAttributes: ").Append(model.HasAttributes ? "true" : "false").Append('\n');
        sb.Append("AttributeSize: ").Append(model.AttributeSize).Append('\n');
        sb.Append("HasStyles: ").Append(model.HasStyles ? "true" : "false").Append('\n');
        sb.Append(HeaderDelimiter).Append('\n');

        // Only attributes that the config types as String are quoted, so a string such as "12"
        // stays visibly distinct from a number; the reader strips the quotes again.
        var strings = config.AttributeInfos.Where(a => a.Type == ValueType.String).Select(a => a.Name).ToHashSet();
        foreach (var message in model.Messages)
        {
            sb.Append(MessageDelimiter).Append('\n');
            sb.Append("label: ").Append(message.Label).Append('\n');
            // The reader does not check HasStyles, so it accepts a style line either way.
            if (model.HasStyles) sb.Append("style: ").Append(message.StyleIndex).Append('\n');
            // With no attribute data, no "attribute:" line is written, and the reader goes from
            // the message fields straight to the text.
            if (message.AttributeData.Count > 0)
            {
                sb.Append(AttributeKey).Append(":\n");
                foreach (var (name, value) in message.AttributeData)
                {
                    // Invariant culture makes 1.5 print as "1.5" in every locale; a null value
                    // prints as an empty string.
                    var text = Convert.ToString(value, CultureInfo.InvariantCulture);
                    // The two-space indent is what the reader uses to tell attribute lines from
                    // message fields.
                    sb.Append("  ").Append(name).Append(": ").Append(strings.Contains(name) ? '"' + text + '"' : text).Append('\n');
                }
            }
            sb.Append(MessageDelimiter).Append('\n');
            foreach (var line in message.Text.Split('\n'))
            {
                // Each wrapping adds one pair of braces: "---" becomes "{{---}}", and "{{---}}"
                // becomes "{{{{---}}}}". The reader strips exactly one pair.
                sb.Append(IsDelimiter(line) ? "{{" + line + "}}" : line).Append('\n');
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Reads text written by <see cref="SerializeMsbt"/>; attribute values stay text (quotes removed).
    /// </summary>
    public static MsbtFile DeserializeMsbt(string text)
    {
        var lines = text.Replace("\r\n", "\n");
        // Every written line ends in '\n'. Dropping one final newline keeps Split from adding an
        // empty line to the last message's text.
        if (lines.EndsWith('\n')) lines = lines[..^1];
        var file = new MsbtFile();
        MsbtMessage? message = null;
        List<string>? textLines = null;
        var state = 0; // 0: before messages, 1: header, 2: message fields, 3: attributes, 4: message text
        var lineNumber = 0;
        foreach (var line in lines.Split('\n'))
        {
            ++lineNumber;
            // "%%%" opens the header only while no message has been read.
            if (state == 0 && line == HeaderDelimiter && file.Messages.Count == 0)
            {
                state = 1;
                continue;
            }
            // && binds tighter than ||. A closing "%%%" ends the header, and blank lines are
            // skipped only between blocks.
            if (state == 1 && line == HeaderDelimiter || state == 0 && string.IsNullOrWhiteSpace(line))
            {
                state = 0;
                continue;
            }
            // "---" after fields or attributes starts the text. Anywhere else it starts a new
            // message, first storing the previous message's text. For example, "---", "label: A",
            // "---", "Hi", "---" gives A the text "Hi" and then opens the next message.
            if (line == MessageDelimiter)
            {
                if (state is 2 or 3)
                {
                    state = 4;
                    textLines = [];
                    continue;
                }
                if (state == 4) message!.Text = string.Join('\n', textLines!);
                message = new MsbtMessage();
                file.Messages.Add(message);
                state = 2;
                continue;
            }
            if (state == 4)
            {
                // Only lines that IsDelimiter accepts are unwrapped. "{{x}}" is kept as it is.
                textLines!.Add(IsDelimiter(line) ? line[2..^2] : line);
                continue;
            }

            // The split is at the first colon, so "label: a:b" gives the value "a:b".
            var separator = line.IndexOf(':');
            // In state 0, any line that is not blank, "%%%" or "---" is rejected.
            if (state == 0 || separator < 0) throw new InvalidDataException($"Line {lineNumber}: \"{line}\" is not a \"name: value\" line.");
            var name = line[..separator].Trim();
            var value = line[(separator + 1)..].Trim();
            // In state 3, an unindented line is read as a message field, which leaves the
            // attribute block.
            if (state == 3 && line.StartsWith("  "))
            {
                // Quotes are removed only when they are at both ends. A repeated name keeps the
                // last value.
                message!.AttributeData[name] = value.Length > 1 && value[0] == '"' && value[^1] == '"' ? value[1..^1] : value;
                continue;
            }

            // Message fields get a "message:" prefix, so "Version: 3" inside a message block falls
            // to the unknown-field error. All names ignore letter case.
            switch (state == 1 ? name.ToLowerInvariant() : "message:" + name.ToLowerInvariant())
            {
                // Parse failures here throw the parser's own exceptions, not InvalidDataException;
                // for example, "Version: 300" overflows a byte.
                case "version": file.Version = byte.Parse(value, CultureInfo.InvariantCulture); break;
                case "encodingtype": file.EncodingType = Enum.Parse<MsbtEncoding>(value, true); break;
                case "bigendian": file.BigEndian = bool.Parse(value); break;
                case "labelgroups": file.LabelGroups = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "hasattributes": file.HasAttributes = bool.Parse(value); break;
                case "attributesize": file.AttributeSize = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "hasstyles": file.HasStyles = bool.Parse(value); break;
                case "message:label": message!.Label = value; state = 2; break;
                case "message:style": message!.StyleIndex = int.Parse(value, CultureInfo.InvariantCulture); state = 2; break;
                // Any text after "attribute:" is ignored.
                case "message:" + AttributeKey: state = 3; break;
                default: throw new InvalidDataException($"Line {lineNumber}: unknown field \"{name}\".");
            }
        }
        // Input that is empty or holds only a header yields a file with no messages. A message
        // with fields but no text block throws.
        if (state == 4) message!.Text = string.Join('\n', textLines!);
        else if (state is 1 or 2 or 3) throw new InvalidDataException($"Line {lineNumber}: block is not closed.");
        return file;
    }

    /// <summary>
    /// Whether a text line reads as the message delimiter, bare or wrapped in "{{" and "}}".
    /// </summary>
    private static bool IsDelimiter(string line)
        => line == MessageDelimiter || line.Length > 4 && line.StartsWith("{{") && line.EndsWith("}}") && IsDelimiter(line[2..^2]);
}
