using System.Text;
using System.Text.RegularExpressions;
using MsbtEditor.Editors;

namespace MsbtEditor.Providers;

/// <summary>
/// Text-based content used by BTXT file format.
/// </summary>
internal sealed partial class BtxtTextEditorContent : ITextEditorContent
{
    private readonly BtxtFileData _file;

    public BtxtTextEditorContent(BtxtFileData file)
    {
        _file = file;
    }

    public async Task<string> Load()
    {
        var btxtFile = await _file.LoadModel();

        // Text layout is a "version: major.minor" line, a blank line, then each entry as a "---
        // label ---" line followed by its content; Save parses this same layout back.
        var stringBuilder = new StringBuilder();
        stringBuilder.Append("version: ")
            .Append(btxtFile.VersionMajor)
            .Append('.')
            .Append(btxtFile.VersionMinor)
            .AppendLine()
            .AppendLine();

        foreach (var entry in btxtFile.Entries)
        {
            stringBuilder.Append("--- ")
                .Append(entry.Label)
                .AppendLine(" ---");
            // AppendLine adds a newline after the content, which Save treats as part of the
            // message unless it is the last entry.
            stringBuilder.AppendLine(entry.Content);
        }

        return stringBuilder.ToString();
    }

    public async Task Save(string content)
    {
        // The model is rebuilt from the text alone, so entries removed from the text are dropped
        // from the saved file.
        var btxtFile = new BtxtFileData.BtxtFile();

        var hasVersion = false;
        string? currentLabel = null;
        var currentMessage = new StringBuilder();
        var atTopOfMessage = true;

        using (var stringReader = new StringReader(content))
        {
            while (await stringReader.ReadLineAsync() is { } line)
            {
                // Every line before a valid version line is skipped, including message separators,
                // so a separator above the version is ignored.
                if (!hasVersion)
                {
                    // Parse version
                    var versionMatch = VersionRegex().Match(line);
                    if (!versionMatch.Success)
                    {
                        continue;
                    }

                    // ushort.Parse throws OverflowException for a version part above 65535, such
                    // as "version: 70000.1", even though the pattern accepts any number of digits.
                    btxtFile.VersionMajor = ushort.Parse(versionMatch.Groups[1].Value);
                    btxtFile.VersionMinor = ushort.Parse(versionMatch.Groups[2].Value);
                    hasVersion = true;
                    continue;
                }

                // Check for new message
                var messageMatch = MessageSeparatorRegex().Match(line);
                // A label may only hold printable ASCII without spaces, so a separator with a
                // space in its label is kept as message text.
                if (messageMatch.Success)
                {
                    // Write current message
                    if (currentLabel is not null)
                    {
                        btxtFile.Entries.Add(new BtxtFileData.TextEntry
                        {
                            Label = currentLabel,
                            Content = currentMessage.ToString()
                        });
                    }

                    currentLabel = messageMatch.Groups[1].Value;
                    currentMessage.Clear();
                    atTopOfMessage = true;
                    continue;
                }

                // Ensure newline is appended
                if (!atTopOfMessage)
                {
                    currentMessage.Append('\n');
                }
                currentMessage.Append(line);
                atTopOfMessage = false;
            }
        }

        // Check version exists
        if (!hasVersion)
        {
            throw new InvalidDataException("Missing version field.");
        }

        // Write last message
        if (currentLabel is not null)
        {
            // The line reader already dropped the newline written after it by Load, as for the
            // others, so "Hi" followed by a blank line is saved as "Hi\n".
            btxtFile.Entries.Add(new BtxtFileData.TextEntry
            {
                Label = currentLabel,
                Content = currentMessage.ToString()
            });
        }

        await _file.SaveModel(btxtFile);
    }

    /// <summary>
    /// Regular expression describing BTXT version.
    /// </summary>
    /// <remarks>Group 1 holds the major and group 2 the minor version.</remarks>
    [GeneratedRegex(@"^version:\s*(\d+)\.(\d+)$")]
    private partial Regex VersionRegex();

    /// <summary>
    /// Regular expression describing the message separator.
    /// </summary>
    /// <remarks>Group 1 holds the label.</remarks>
    [GeneratedRegex(@"^---\s+([!-~]+)\s+---$")]
    private partial Regex MessageSeparatorRegex();
}
