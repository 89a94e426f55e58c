// Stand-in for AeonSake.NintendoTools.Serializers (no registry serves it).
namespace AeonSake.NintendoTools.Serializers;

/// <summary>Turns a file model into text.</summary>
public interface IFileSerializer<in T>
{
    /// <summary>Serializes the file to text.</summary>
    string Serialize(T file);
}
