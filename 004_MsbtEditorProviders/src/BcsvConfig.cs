using AeonSake.NintendoTools.FileFormats.Bcsv;

using MsbtEditor.Core;

using YamlDotNet.Serialization;

namespace MsbtEditor.Providers;

/// <summary>
/// Represents a configuration object used to influence how a BCSV file is read and written.
/// </summary>
public sealed class BcsvConfig: ConfigBase
{
	/// <summary>
	/// Gets the headers in this BCSV configuration.
	/// </summary>
	public List<BcsvHeader> Headers {get; set;} = [];

	/// <summary>
	/// Gets the field hashes in this BCSV configuration.
	/// </summary>
	public FieldHashes FieldHashes {get; set;} = new();

	/// <summary>
	/// Gets a <see cref="BcsvHashMap"/> created using the contents of this configuration.
	/// </summary>
	[YamlIgnore]
	public BcsvHashMap HashMap {get; private set;} = new();

	/// <summary>
	/// Gets a dictionary that maps column names to <see cref="BcsvColumnInfo"/> objects.
	/// </summary>
	[YamlIgnore]
	public Dictionary<string, BcsvColumnInfo> ColumnMap {get; private set;} = [];

	/// <inheritdoc/>
	public override void Validate(string configRoot)
	{
		// Both maps are built into locals and assigned only at the end, so a header that throws
		// partway leaves the previous maps in place.
		BcsvHashMap hashMap = new BcsvHashMap();
		Dictionary<string, BcsvColumnInfo> columnInfo = [];

		foreach(BcsvHeader header in Headers)
		{
			BcsvColumnInfo info = header.GetInfo();

			hashMap.AddColumnInfo(info);
			// A later header with the same column name replaces the earlier entry in this map.
			columnInfo[info.Name] = info;
		}

		// Field hash strings are registered by hash kind, CRC32 and MMH3 being kept in separate
		// lists.
		foreach(string hash in FieldHashes.CrcHashes)
		{
			hashMap.AddCrc32Enum(hash);
		}

		foreach(string hash in FieldHashes.Mmh3Hashes)
		{
			hashMap.AddMmh3Enum(hash);
		}

		HashMap = hashMap;
		ColumnMap = columnInfo;
	}

	/// <inheritdoc/>
	public override void Merge(ConfigBase other)
	{
		// Configs of another type are ignored without error.
		if(other is not BcsvConfig config)
		{
			return;
		}

		// Merging appends without removing duplicates, and the lookup maps stay stale until
		// Validate runs again.
		foreach(BcsvHeader header in config.Headers)
		{
			Headers.Add(header);
		}

		foreach(string hash in config.FieldHashes.CrcHashes)
		{
			FieldHashes.CrcHashes.Add(hash);
		}

		foreach(string hash in config.FieldHashes.Mmh3Hashes)
		{
			FieldHashes.Mmh3Hashes.Add(hash);
		}

		base.Merge(other);
	}
}
