/*
 * Plugs BCSV tables into the editor. The provider's constructor registers an icon and a text
 * editor whose tokenizer colours a plain-text table layout, and TryParse claims any stream that
 * BcsvFileReader accepts by creating a BcsvFileData for it. The nested editor content converts
 * between the loaded BCSV model and that text. Load writes a header block of column lines between
 * "%%%" markers, followed by one block per row. Save parses the same layout back into columns and
 * rows and stores a new model. Load must run before Save on the same content instance, because
 * Save reuses the version and enum-label flag that Load captured.
 */
using AeonSake.BinaryTools.Converters;
using AeonSake.Blazor.Icons.Lucide;
using AeonSake.NintendoTools.FileFormats.Bcsv;
using MsbtEditor.Core;
using MsbtEditor.Editors;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace MsbtEditor.Providers;

/// <summary>
/// Extends <see cref="IFileDataProvider"/> to add BCSV (CSV) body support.
/// </summary>
internal sealed class BcsvFileDataProvider : IFileDataProvider
{
    #region Fields

    /// <summary>
    /// SVG path markup that the constructor hands to the icon provider, together with a colour, for
    /// BcsvFileData.
    /// </summary>
    private const string Icon = @"<path d=""M13 14l3.5 8l3.5 -8""/><path d=""M4 20c0 1.104 1.12 2 2.5 2c1.38 0 2.5 -0.896 2.5 -2c0 -1.104 -0.831 -1.657 -2.5 -2c-1.927 -0.397 -2.5 -0.896 -2.5 -2c0 -1.104 1.12 -2 2.5 -2c1.38 0 2.5 0.896 2.5 2""/><path d=""M19.5 9.464c-0.588 0.341 -1.272 0.536 -2 0.536c-2.208 0 -4 -1.792 -4 -4c0 -2.208 1.792 -4 4 -4c0.728 0 1.412 0.195 2 0.536""/><path d=""M7.5 10l-3 0l-0 -8l3 0c1.104 0 2 0.896 2 2c0 1.104 -0.896 2 -2 2c1.104 0 2 0.896 2 2c0 1.104 -0.896 2 -2 2""/><path d=""M7.5 6l-3 0""/>";
    /// <summary>
    /// Used only to pass into each BcsvFileData that TryParse creates.
    /// </summary>
    private readonly IGameConfigProvider<BcsvConfig> _configProvider;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new instance of the <see cref="BcsvFileDataProvider"/> class.
    /// </summary>
    /// <param name="configProvider">Provides support to get and set game configurations.</param>
    /// <param name="iconProvider">Provides support to register icons for certain file data types.</param>
    /// <param name="textEditorProvider">Provides support for text editors.</param>
    public BcsvFileDataProvider(IGameConfigProvider<BcsvConfig> configProvider, IFileIconProvider iconProvider, ITextEditorProvider textEditorProvider)
    {
        _configProvider = configProvider;
        iconProvider.Register<BcsvFileData>(Icon, "#3cd6b7");

        // The tokenizer is a state machine over the text that Load produces. A "%%%" line in root
        // pushes the header state, where "name|type" or "name|type|length" lines are coloured
        // until the closing "%%%" pops back. A "--" line pushes the entry state, where each "name:
        // value" line must hold a number, hex bytes or a quoted string, and a blank line pops
        // back. Another "--" line inside an entry is marked invalid, so entries need the blank
        // separator that Load writes before each one.
        textEditorProvider.Register(new TextEditorOptions<BcsvFileData>
        {
            DisplayName = "BCSV",
            Language = "bcsv",
            TabSize = 2,
            Factory = file => new BcsvEditorContent(file),
            TokenProvider = new TextEditorTokenProvider
            {
                DefaultToken = string.Empty,
                IgnoreCase = true,
                Tokenizer = new Dictionary<string, TextEditorTokenMatch[]>
                {
                    ["root"] =
                    [
                        new TextEditorTokenMatch("^%%%$", ["delimiter", "@header"]),
                        new TextEditorTokenMatch("^--.*", ["comment", "@entry"]),
                        new TextEditorTokenMatch(@"^\s*$", ["white"]),
                        new TextEditorTokenMatch(".+", ["invalid"]),
                    ],
                    ["header"] =
                    [
                        new TextEditorTokenMatch(@"(\s*[A-Za-z0-9_ .]+\s*\|\s*)([^|]+)(\s*\|\s*)(\d+)", ["delimiter", "keyword", "delimiter", "number"]),
                        new TextEditorTokenMatch(@"(\s*[A-Za-z0-9_ .]+\s*\|\s*)([^|]+)", ["delimiter", "keyword"]),
                        new TextEditorTokenMatch("^%%%$", ["delimiter", "@pop"]),
                    ],
                    ["entry"] =
                    [
                        new TextEditorTokenMatch(@"^(\s*[A-Za-z0-9_ .]+\s*:\s*)(-?(?:[0-9]+\.)?[0-9]+\s*)$", ["attribute.name", "number"]),
                        new TextEditorTokenMatch(@"^(\s*[A-Za-z0-9_ .]+\s*:\s*)((?:0x)?(?:[A-Fa-f0-9][A-Fa-f0-9]\s*)*)$", ["attribute.name", "number"]),
                        new TextEditorTokenMatch(@"^(\s*[A-Za-z0-9_ .]+\s*:\s*)(""[^""]*""\s*)$", ["attribute.name", "string"]),
                        new TextEditorTokenMatch(@"^\s*$", [string.Empty, "@pop"]),
                        new TextEditorTokenMatch("^--", ["invalid"]),
                        new TextEditorTokenMatch(".+", ["invalid"]),
                    ],
                },
            },
        });
    }

    #endregion
    #region Methods

    /// <summary>
    /// Checks only the stream through BcsvFileReader.CanReadStatic. The returned BcsvFileData is
    /// built from the config provider, storage provider and parent, and the stream is not passed
    /// on.
    /// </summary>
    public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
    {
        if (!BcsvFileReader.CanReadStatic(stream))
        {
            file = null;
            return false;
        }

        file = new BcsvFileData(_configProvider, provider, parent);
        return true;
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// Text view of one BcsvFileData, created per file by the registered Factory; the instance
    /// keeps state from Load for use in Save.
    /// </summary>
    private sealed class BcsvEditorContent(BcsvFileData file) : ITextEditorContent
    {
        #region Fields

        private readonly BcsvFileData _file = file;
        /// <summary>
        /// Copied from the model on Load and written back unchanged on Save; both stay 0 and false
        /// if Save runs with no earlier Load.
        /// </summary>
        private uint _version;
        private bool _usesEnglishEnumLabels;

        #endregion

        #region Methods

        public async Task<string> Load()
        {
            var bcsv = await _file.LoadModel();

            var sb = new StringBuilder();
            sb.AppendLine("%%%");
            // The first column named exactly "Label" or "Name" (case-sensitive) gives each entry
            // its title, and without one entries are titled by index, such as "-- Entry #3". Save
            // ignores the title text, so it serves only as a marker.
            string[] probableIndexLabels = ["Label", "Name"];
            var probableIndex = -1;
            for (var i = 0; i < bcsv.Columns.Count; i++)
            {
                var info = bcsv.Columns[i];
                WriteColumnInfo(info, ref sb);
                if (probableIndex < 0 && probableIndexLabels.Contains(info.Name))
                {
                    probableIndex = i;
                }
            }
            sb.AppendLine("%%%");

            for (var i = 0; i < bcsv.Rows.Count; i++)
            {
                var row = bcsv.Rows[i];
                // The blank line closes the previous entry for the tokenizer's entry state.
                sb.AppendLine();
                if (probableIndex < 0)
                {
                    sb.AppendLine($"-- Entry #{i}");
                }
                else
                {
                    sb.AppendLine($"-- {row[probableIndex]}");
                }

                for (var j = 0; j < row.Count; j++)
                {
                    var column = bcsv.Columns[j];
                    var value = row[j];
                    // Strings are quoted so that Save can strip the quotes, and byte arrays become
                    // hex text. A null becomes empty text, which Save reads back as an empty
                    // string for string-like columns but fails to parse for numeric ones.
                    var valueString = value switch
                    {
                        string str => "\"" + str + "\"",
                        byte[] array => HexConverter.ToString(array, true),
                        null => string.Empty,
                        _ => value.ToString(),
                    };
                    // Keys use the shortened display name, so a column "Speed.f32" writes "Speed:
                    // 1.5", which is how Save looks columns up.
                    sb.AppendLine($"{GetDisplayName(column.Name)}: {valueString}");
                }
            }

            _version = bcsv.Version;
            _usesEnglishEnumLabels = bcsv.UsesEnglishEnumLabels;
            return sb.ToString();
        }

        /// <summary>
        /// Parses line by line, using headerStep as the state: 0 before the first "%%%", 1 inside
        /// the header where each line becomes a column, and 2 after the second marker. A "--" line
        /// flushes the previous row and starts a new one sized to the columns read so far, and
        /// "name: value" lines fill that row. Blank lines are skipped, and lines that match no
        /// case, such as text before any "--" line or a third "%%%", are ignored.
        /// </summary>
        public async Task Save(string content)
        {
            var columnInfos = new List<BcsvColumnInfo>();
            var columnMap = new List<string>();
            var rows = new List<IList<object?>>();
            object?[]? currentRow = null;
            var headerStep = 0;
            var lineIndex = 0;

            using var reader = new StringReader(content);
            while (true)
            {
                var line = await reader.ReadLineAsync();
                if (line is null)
                {
                    break;
                }
                // Counted before the blank-line check, so error messages give the 1-based line
                // number in the text.
                lineIndex++;
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                if (line.Equals("%%%"))
                {
                    if (headerStep < 2)
                    {
                        headerStep++;
                        continue;
                    }
                }
                else if (headerStep == 1)
                {
                    BcsvColumnInfo info;
                    try
                    {
                        info = BcsvColumnInfo.Parse(line);
                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown with the line number; only the inner message
                        // is kept, not the inner exception.
                        throw new InvalidDataException($"Failed to parse column info in line {lineIndex}: {ex.Message}");
                    }
                    columnInfos.Add(info);
                    // columnMap holds each display name at the same index as its column in
                    // columnInfos, so an index from GetColumnIndex is valid in both lists.
                    columnMap.Add(GetDisplayName(info.Name));
                    continue;
                }
                else if (line.StartsWith("--"))
                {
                    AddCurrentRow(currentRow, columnInfos, rows, lineIndex);
                    // AddCurrentRow rejects a row that still has any null slot, so every entry
                    // needs a line for every column.
                    currentRow = new object[columnInfos.Count];
                    continue;
                }
                else if (currentRow is not null)
                {
                    // Splitting at the first ':' only keeps a colon inside a string value.
                    var pair = line.Split(':', 2);
                    if (pair.Length != 2)
                    {
                        throw new InvalidDataException($"Failed to parse entry data in line {lineIndex}.");
                    }
                    // If two columns share a display name, the first one always matches, so the
                    // second one is never filled.
                    var columnIndex = GetColumnIndex(pair[0], columnMap);
                    if (columnIndex < 0)
                    {
                        throw new InvalidDataException($"Failed to find column with the name \"{pair[0].Trim()}\" (line {lineIndex}).");
                    }
                    var column = columnInfos[columnIndex];
                    var value = pair[1].Trim();
                    try
                    {
                        // A key repeated within one entry overwrites the earlier value. Numeric
                        // parses use the current culture. Hash and string columns keep the text
                        // without its surrounding quotes, so "\"abc\"" becomes abc. Raw columns
                        // expect the hex form that Load writes.
                        currentRow[columnIndex] = column.DataType switch
                        {
                            BcsvDataType.S8 => sbyte.Parse(value),
                            BcsvDataType.U8 => byte.Parse(value),
                            BcsvDataType.S16 => short.Parse(value),
                            BcsvDataType.U16 => ushort.Parse(value),
                            BcsvDataType.S32 => int.Parse(value),
                            BcsvDataType.U32 => uint.Parse(value),
                            BcsvDataType.S64 => long.Parse(value),
                            BcsvDataType.U64 => ulong.Parse(value),
                            BcsvDataType.F32 => float.Parse(value),
                            BcsvDataType.F64 => double.Parse(value),
                            BcsvDataType.Crc32 or BcsvDataType.Mmh3 or BcsvDataType.String => value.Trim('"'),
                            BcsvDataType.Raw => HexConverter.FromString(value),
                            _ => throw new ArgumentOutOfRangeException(nameof(column.DataType), column.DataType, "Unknown BCSV data type."),
                        };
                    }
                    catch
                    {
                        // Any failure, including an unknown data type, is reported as one
                        // InvalidDataException that names the value, the column and the line.
                        throw new InvalidDataException($"Failed to parse \"{value}\" for \"{columnMap[columnIndex]}\" as {column.DataType} (line {lineIndex}).");
                    }
                    continue;
                }
            }

            // Without both "%%%" markers there are no columns, so the text is rejected even if
            // entries follow.
            if (headerStep < 2)
            {
                throw new InvalidDataException("Missing BCSV column info.");
            }

            // A row is committed only when the next "--" line appears, so the last entry is
            // flushed here, and an error in it reports the last line number read.
            AddCurrentRow(currentRow, columnInfos, rows, lineIndex);

            await _file.SaveModel(new()
            {
                Version = _version,
                UsesEnglishEnumLabels = _usesEnglishEnumLabels,
                Columns = columnInfos,
                Rows = rows,
            });
        }

        /// <summary>
        /// Drops the part after the last '.' or ' ', so "Speed.f32" gives "Speed" and "Label
        /// string64" gives "Label"; a name with neither is returned whole.
        /// </summary>
        private static string GetDisplayName(string name)
        {
            var index = name.Trim().LastIndexOfAny(['.', ' ']);
            return index < 0 ? name : name[..index];
        }

        /// <summary>
        /// Writes one header line "name|type" and adds "|length" only when the length differs from
        /// the type's fixed size. For example, a u16 of length 2 gives "Id|u16", while length 4
        /// gives "Id|u16|4". String and Raw columns always carry their length. Save hands each such
        /// line to BcsvColumnInfo.Parse.
        /// </summary>
        internal static void WriteColumnInfo(BcsvColumnInfo columnInfo, ref StringBuilder sb)
        {
            sb.Append(columnInfo.Name).Append('|');
            var ignoreLength = false;
            switch (columnInfo.DataType)
            {
                case BcsvDataType.S8:
                    sb.Append("s8");
                    ignoreLength = (columnInfo.Length == 1);
                    break;

                case BcsvDataType.U8:
                    sb.Append("u8");
                    ignoreLength = (columnInfo.Length == 1);
                    break;

                case BcsvDataType.S16:
                    sb.Append("s16");
                    ignoreLength = (columnInfo.Length == 2);
                    break;

                case BcsvDataType.U16:
                    sb.Append("u16");
                    ignoreLength = (columnInfo.Length == 2);
                    break;

                case BcsvDataType.S32:
                    sb.Append("s32");
                    ignoreLength = (columnInfo.Length == 4);
                    break;

                case BcsvDataType.U32:
                    sb.Append("u32");
                    ignoreLength = (columnInfo.Length == 4);
                    break;

                case BcsvDataType.S64:
                    sb.Append("s64");
                    ignoreLength = (columnInfo.Length == 8);
                    break;

                case BcsvDataType.U64:
                    sb.Append("u64");
                    ignoreLength = (columnInfo.Length == 8);
                    break;

                case BcsvDataType.F32:
                    sb.Append("f32");
                    ignoreLength = (columnInfo.Length == 4);
                    break;

                case BcsvDataType.F64:
                    sb.Append("f64");
                    ignoreLength = (columnInfo.Length == 8);
                    break;

                case BcsvDataType.Crc32:
                    sb.Append("crc32");
                    ignoreLength = (columnInfo.Length == 4);
                    break;

                case BcsvDataType.Mmh3:
                    sb.Append("mmh3");
                    ignoreLength = (columnInfo.Length == 4);
                    break;

                case BcsvDataType.String:
                    sb.Append("str");
                    break;

                case BcsvDataType.Raw:
                    sb.Append("u8[]");
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(columnInfo.DataType), columnInfo.DataType, "Unknown BCSV data type.");
            }

            if (!ignoreLength)
            {
                sb.Append('|').Append(columnInfo.Length);
            }
            sb.AppendLine();
        }

        /// <summary>
        /// Does nothing before the first entry, while currentRow is null. Otherwise every slot must
        /// be filled, and the error names the first empty column through its ToString.
        /// </summary>
        internal static void AddCurrentRow(object?[]? currentRow, List<BcsvColumnInfo> columnInfos, List<IList<object?>> rows, int lineIndex)
        {
            if (currentRow is null)
            {
                return;
            }
            for (var i = 0; i < currentRow.Length; i++)
            {
                if (currentRow[i] is null)
                {
                    throw new InvalidDataException($"Missing entry value for \"{columnInfos[i]}\" column (line {lineIndex}).");
                }
            }
            rows.Add(currentRow);
        }

        /// <summary>
        /// Trims the key, then searches the display names in order with an ordinal,
        /// case-insensitive match, and returns -1 when no column matches.
        /// </summary>
        internal static int GetColumnIndex(string name, List<string> columnMap)
        {
            name = name.Trim();
            for (int i = 0; i < columnMap.Count; i++)
            {
                if (columnMap[i].Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion
    }
    #endregion
}
