/*
 * The MSBP model from the wrapped file is rendered as read-only plain text. The output starts with
 * a header giving endianness, version and encoding. It then has sections for colors, attributes,
 * tag groups with their tags and parameters, styles and source files, and each section is written
 * only when its collection is non-empty. IsReadOnly is true and Save always throws, so the text is
 * for display only.
 */
using MsbtEditor.Editors;
using System.Text;

namespace MsbtEditor.Providers;

internal sealed class MsbpTextEditorContent(MsbpFileData file) : ITextEditorContent
{
	private readonly MsbpFileData file = file;

	public bool IsReadOnly => true;

	public async Task<string> Load()
	{
		var msbp = await file.LoadModel();

		var sb = new StringBuilder();

		// bool.ToString yields "True" or "False", which is lowercased here to "true" or "false".
		sb.AppendLine($"BigEndian: {msbp.BigEndian.ToString().ToLowerInvariant()}");
		sb.AppendLine($"Version: {msbp.Version}");
		sb.AppendLine($"Encoding: {msbp.EncodingType}");

		if (msbp.Colors.Length > 0)
		{
			sb.AppendLine();
			sb.AppendLine("Color Definitions (CLR1/CLB1)");
			sb.AppendLine("=============================");

			foreach (var color in msbp.Colors)
			{
				// Each color is printed as eight uppercase hex digits in red, green, blue, alpha
				// order. For example, red 255, green 0, blue 128 and alpha 255 give #FF0080FF,
				// prefixed by "Name: " only when a name exists.
				if (string.IsNullOrEmpty(color.Name))
					sb.AppendLine($"#{color.Red:X2}{color.Green:X2}{color.Blue:X2}{color.Alpha:X2}");
				else
					sb.AppendLine($"{color.Name}: #{color.Red:X2}{color.Green:X2}{color.Blue:X2}{color.Alpha:X2}");
			}
		}

		if (msbp.Attributes.Length > 0)
		{
			sb.AppendLine();
			sb.AppendLine("Attribute Definitions (ATI1/ALB1/ALI1)");
			sb.AppendLine("======================================");

			foreach (var attr in msbp.Attributes)
			{
				sb.Append($"{attr.Name} [{attr.Type}][{attr.Offset}]");

				if (attr.Type == AeonSake.NintendoTools.FileFormats.Msbp.ValueType.Enum)
					sb.Append($" {{{string.Join(",", attr.EnumValues!)}}}");

				sb.AppendLine();
			}
		}

		if (msbp.TagGroups.Count > 0)
		{
			sb.AppendLine();
			sb.AppendLine("Tag Definitions (TGG2/TAG2/TGP2/TGL2)");
			sb.AppendLine("=====================================");

			// TagGroups is enumerated as key/value pairs, and the key is printed as the group
			// index.
			foreach (var (groupIndex, tagGroup) in msbp.TagGroups)
			{
				sb.AppendLine($"[{groupIndex}] {tagGroup.Name}");

				for (int tagIndex = 0; tagIndex < tagGroup.Tags.Length; tagIndex++)
				{
					var tag = tagGroup.Tags[tagIndex];
					// Tags are indented two spaces and labelled group:tag, for example "  [2:0]
					// Name". Their parameters are indented four spaces.
					sb.AppendLine($"  [{groupIndex}:{tagIndex}] {tag.Name}");

					foreach (var par in tag.Parameters)
					{
						sb.Append($"    {par.Name} [{par.Type}]");

						if (par.Type == AeonSake.NintendoTools.FileFormats.Msbp.ValueType.Enum)
							sb.Append($" {{{string.Join(",", par.EnumValues!)}}}");

						sb.AppendLine();
					}
				}
			}
		}

		if (msbp.Styles.Length > 0)
		{
			sb.AppendLine();
			sb.AppendLine("Style Definitions (SYL3/SLB1)");
			sb.AppendLine("=============================");

			foreach (var style in msbp.Styles)
			{
				sb.AppendLine($"{style.Name}: RegionWidth={style.RegionWidth}, FontIndex={style.FontIndex}, BaseColorIndex={style.BaseColorIndex}, LineNumber={style.LineNumber}");
			}
		}

		if (msbp.SourceFiles.Length > 0)
		{
			sb.AppendLine();
			sb.AppendLine("Source Files (CTI1)");
			sb.AppendLine("===================");

			foreach (var path in msbp.SourceFiles)
			{
				sb.AppendLine(path);
			}
		}

		return sb.ToString();
	}

	public Task Save(string content)
	{
		// Callers must check IsReadOnly, because this call throws NotImplementedException.
		throw new NotImplementedException("Saving MSBP is not yet supported.");
	}
}
