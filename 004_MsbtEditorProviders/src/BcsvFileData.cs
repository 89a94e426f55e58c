/*
 * Reads a BCSV file into a BcsvFile model and writes it back, using the base class Read and Write
 * helpers. Writing needs no configuration and shares one static writer.
 */
using AeonSake.NintendoTools.FileFormats.Bcsv;

using MsbtEditor.Core;

namespace MsbtEditor.Providers;

internal sealed class BcsvFileData: FileData
{
	private static readonly BcsvFileWriter Writer = new();

	private IGameConfigProvider<BcsvConfig> _configProvider;

	public BcsvFileData(IGameConfigProvider<BcsvConfig> configProvider, IStorageProvider storageProvider, ContainerFileData? parent): base(storageProvider, parent)
	{
		_configProvider = configProvider;
	}

	public Task<BcsvFile> LoadModel()
	{
		return Read(stream =>
		{
			// CurrentValue is read inside the callback, so each load uses the configuration that
			// matches this file's path at that moment.
			BcsvConfig config = _configProvider.CurrentValue.FindMatch(GetFilePath());

			return new BcsvFileReader { HashMap = config.HashMap }.Read(stream);
		}, false);
	}

	public Task SaveModel(BcsvFile file)
	{
		return Write(stream => Writer.Write(file, stream), false);
	}
}
