/*
 * Detects ARC archive streams and wraps them as ArcFileData objects. The constructor registers
 * this type's icon once. TryParse asks only ArcFileReader.CanReadStatic whether the stream fits
 * and does not parse the archive itself. It hands the stored path provider to each file it
 * creates.
 */
using System.Diagnostics.CodeAnalysis;

using AeonSake.NintendoTools.FileFormats.Arc;

using MsbtEditor.Core;

namespace MsbtEditor.Providers;

internal sealed class ArcFileDataProvider: IFileDataProvider
{
	private const string Icon =
		"<path d=\"M23 15.464c-0.49 0.341 -1.06 0.536 -1.667 0.536c-1.839 -0 -3.333 -1.792 -3.333 -4c0 -2.208 1.494 -4 3.333 -4c0.607 -0 1.177 0.195 1.667 0.536\"/>" +
		"<path d=\"M10 8l0 8\"/>" +
		"<path d=\"M10 8l3 0c1.104 0 2 0.896 2 2c0 1.104 -0.896 2 -2 2c0 0 2 4 2 4\"/>" +
		"<path d=\"M13 12l-3 0\"/>" +
		"<path d=\"M1 16l3 -8l3 8\"/>" +
		"<path d=\"M6 14l-4 0\"/>";

	private readonly IFilePathProvider _filePathProvider;

	public ArcFileDataProvider(IFileIconProvider iconProvider, IFilePathProvider filePathProvider)
	{
		_filePathProvider = filePathProvider;

		// The icon is keyed by the ArcFileData type, not by a file, so this call runs once per
		// provider instance.
		iconProvider.Register<ArcFileData>(Icon, "#a87ed5");
	}

	public bool TryParse(Stream stream, IStorageProvider provider, IFileDataFactory fileFactory, ContainerFileData? parent, [MaybeNullWhen(false)] out FileData file)
	{
		if(ArcFileReader.CanReadStatic(stream))
		{
			file = new ArcFileData(fileFactory, _filePathProvider, provider, parent);
			return true;
		}

		// MaybeNullWhen(false) tells callers that file is null only when false is returned.
		file = null;
		return false;
	}
}
