/*
 * Plain data classes describe attributes, tags, their arguments and named values for MSBP
 * projects. AttributeInfo and TagInfo implement Core.IMergeable, so a caller can first use
 * CanMerge to test whether two entries describe the same definition and then call Merge to
 * overwrite every property of one with the other's. Attributes match on Name alone, while tags
 * match on their numeric group, type data and Discard flag and ignore Name and Description.
 */
namespace MsbtEditor.Providers;

public sealed class ArgumentInfo
{
	public string Name { get; set; } = string.Empty;

	public string Description { get; set; } = string.Empty;

	public string DataType { get; set; } = string.Empty;

	public int ArrayLength { get; set; }

	public Dictionary<string, ValueInfo> ValueMap { get; set; } = [];
}

public sealed class AttributeInfo : Core.IMergeable<AttributeInfo>
{
	public string Name { get; set; } = string.Empty;

	public string Description { get; set; } = string.Empty;

	public string Type { get; set; } = string.Empty;

	public string[] Values { get; set; } = [];

	public bool CanMerge(AttributeInfo item)
	{
		// string.Equals(string) compares ordinally, so names that differ only in case are treated
		// as different attributes.
		return item.Name.Equals(Name);
	}

	public void Merge(AttributeInfo other)
	{
		Name = other.Name;
		Description = other.Description;
		Type = other.Type;
		// Arrays are reference types, so both instances share the same Values array after the
		// merge.
		Values = other.Values;
	}
}

public sealed class TagInfo : Core.IMergeable<TagInfo>
{
	public string Name { get; set; } = string.Empty;

	public string Description { get; set; } = string.Empty;

	public int Group { get; set; } = -1;

	public int Type { get; set; } = -1;

	public int[] Types { get; set; } = [];

	public Dictionary<string, ValueInfo> TypeMap { get; set; } = [];

	public List<ArgumentInfo> Arguments { get; set; } = [];

	public bool Discard { get; set; }

	public bool CanMerge(TagInfo other)
	{
		// The reference check returns early when a tag is compared with itself.
		if (this == other)
			return true;

		// TypeMap keys are compared in enumeration order, not as sets. Name, Description and
		// Arguments take no part in the match.
		return
			Group == other.Group &&
			Type == other.Type &&
			Types.SequenceEqual(other.Types) &&
			TypeMap.Keys.SequenceEqual(other.TypeMap.Keys) &&
			Discard == other.Discard;
	}

	public void Merge(TagInfo otherTag)
	{
		Name = otherTag.Name;
		Description = otherTag.Description;
		Group = otherTag.Group;
		Type = otherTag.Type;
		Types = otherTag.Types;
		TypeMap = otherTag.TypeMap;
		Discard = otherTag.Discard;
		// Types, TypeMap and Arguments are assigned by reference, so later changes through either
		// tag show up in both.
		Arguments = otherTag.Arguments;
	}
}

public sealed class ValueInfo
{
	public required string Name { get; set; }

	public string Description { get; set; } = string.Empty;
}
