/*
 * Represents a message project file held in a container, always read-only, and parses it into an
 * MsbpFile through one shared reader.
 */
using AeonSake.NintendoTools.FileFormats.Msbp;
using MsbtEditor.Core;

namespace MsbtEditor.Providers;

internal sealed class MsbpFileData : FileData
{
	public MsbpFileData(IStorageProvider storageProvider, ContainerFileData parent)
		: base(storageProvider, parent)
	{
	}

	public override bool IsReadOnly => true;

	/// <summary>
	/// Static, so every instance hands the same reader's Read method to ReadAsync.
	/// </summary>
	private static readonly MsbpFileReader Reader = new();

	/// <summary>
	/// Reads the message project.
	/// </summary>
	public Task<MsbpFile> LoadModel() => ReadAsync(Reader.Read);
}
