/*
 * Loads and saves MSBT message files through the base class's Read and Write stream callbacks,
 * using the game config that matches this file's path. Attributes the config lists as booleans are
 * turned from stored bytes 0/1 into the strings "false"/"true" on load, and back into bytes on
 * save.
 */
using AeonSake.NintendoTools.FileFormats.Msbt;

using MsbtEditor.Core;

using System.Diagnostics.CodeAnalysis;

namespace MsbtEditor.Providers;

internal sealed class MsbtFileData : FileData {

	private readonly IGameConfigProvider<MsbtConfig> gameConfigProvider;

	public MsbtFileData(IGameConfigProvider<MsbtConfig> configProvider, IStorageProvider storageProvider, ContainerFileData? parent) : base(storageProvider, parent) {
		gameConfigProvider = configProvider;
	}

	public Task<MsbtFile> LoadModel() {
		return Read(stream => {
			// Looked up on each call from the provider's current value, so a config change applies
			// to the next load or save.
			MsbtConfig gameConfig = gameConfigProvider.CurrentValue.FindMatch(GetFilePath())!;
			MsbtFile file = new MsbtFileReader {
				Attributes = gameConfig.AttributeInfos!,
				TagFormatter = gameConfig.TagFormatter!
			}.Read(stream);
			if (gameConfig.BoolAttributes.Count > 0) {
				foreach (MsbtMessage message in file.Messages) {
					foreach (string attribute in message.AttributeData.Keys) {
						if (gameConfig.BoolAttributes.Contains(attribute)) {
							// Only a byte of 0 or 1 is accepted; any other type or value, such as
							// byte 2, fails the whole load.
							if (message.AttributeData[attribute] is not byte bVal || bVal > 1) throw new InvalidDataException($"Datatype of attribute \"{attribute}\" is not a valid boolean.");
							message.AttributeData[attribute] = bVal == 0 ? "false" : "true";
						}
					}
				}
			}
			return file;
		});
	}

	public Task SaveModel(MsbtFile file) {
		return Write(stream => {
			MsbtConfig gameConfig = gameConfigProvider.CurrentValue.FindMatch(GetFilePath())!;

			if (gameConfig.BoolAttributes.Count > 0) {
				foreach (MsbtMessage message in file.Messages) {
					foreach (string attribute in message.AttributeData.Keys) {
						if (gameConfig.BoolAttributes.Contains(attribute) && message.AttributeData[attribute] is string strVal) {
							// Matching is case-insensitive, so "True" or "FALSE" also convert.
							// Non-string values are left as they are, and any other string fails
							// the save before the writer runs.
							switch (strVal.ToLower()) {
								case "1":
								case "true":
									message.AttributeData[attribute] = (byte) 1;
									break;
								case "0":
								case "false":
									message.AttributeData[attribute] = (byte) 0;
									break;
								default: throw new InvalidDataException($"\"{strVal}\" is not a valid boolean attribute value for \"{attribute}\".");
							}
						}
					}
				}
			}

			new MsbtFileWriter {
				Attributes = gameConfig.AttributeInfos!,
				TagFormatter = gameConfig.TagFormatter!,
				FixedLabelGroups = gameConfig.FixedLabelGroups,
				Newline = gameConfig.Newline
			}.Write(file, stream);
		});
	}
}
