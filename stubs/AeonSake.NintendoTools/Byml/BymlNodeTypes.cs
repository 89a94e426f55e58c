// Stand-in for AeonSake.NintendoTools.FileFormats.Byml (no registry serves it): binary node type codes.
namespace AeonSake.NintendoTools.FileFormats.Byml;

/// <summary>BYML node type codes as stored in the binary format.</summary>
internal static class BymlNodeTypes
{
    public const byte HashMap32 = 0x20;
    public const byte HashMap64 = 0x21;
    public const byte RemappedHashMap32 = 0x30;
    public const byte RemappedHashMap64 = 0x31;
    public const byte String = 0xA0;
    public const byte Binary = 0xA1;
    public const byte Path = 0xA1; // version 1 only: an index into the path table
    public const byte AlignedBinary = 0xA2;
    public const byte Array = 0xC0;
    public const byte Dictionary = 0xC1;
    public const byte StringTable = 0xC2;
    public const byte PathTable = 0xC3;
    public const byte RemappedDictionary = 0xC4;
    public const byte Bool = 0xD0;
    public const byte Int32 = 0xD1;
    public const byte Single = 0xD2;
    public const byte UInt32 = 0xD3;
    public const byte Int64 = 0xD4;
    public const byte UInt64 = 0xD5;
    public const byte Double = 0xD6;
    public const byte Null = 0xFF;
}
