// Stand-in for AeonSake.NintendoTools.FileFormats.Msbp (no registry serves it): value types of MSBP attributes and tag parameters.
namespace AeonSake.NintendoTools.FileFormats.Msbp;

/// <summary>Value type of an attribute or tag parameter; the numbers are the MSBP type codes.</summary>
public enum ValueType
{
    Byte = 0,
    UInt16 = 1,
    UInt32 = 2,
    SByte = 3,
    Int16 = 4,
    Int32 = 5,
    Float = 6,
    String = 8,
    /// <summary>A one-byte index into a list of names.</summary>
    Enum = 9,
    /// <summary>A byte of 0 or 1; never stored in MSBP, only named by configurations.</summary>
    Bool = 10
}
