// Stand-in for AeonSake.NintendoTools.FileFormats.Byml (no registry serves it): the node abstractions.
namespace AeonSake.NintendoTools.FileFormats.Byml;

/// <summary>A node of a BYML document.</summary>
public interface IBymlNode
{
    /// <summary>The binary node type code.</summary>
    byte Type { get; }
}

/// <summary>A BYML node holding child nodes; enumerating it yields the children.</summary>
public interface IBymlContainerNode : IBymlNode, IEnumerable<IBymlNode>;
