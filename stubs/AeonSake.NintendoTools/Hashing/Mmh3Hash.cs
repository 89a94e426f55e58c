// Stand-in for AeonSake.NintendoTools.Hashing (no registry serves it): MurmurHash3 x86_32, written from the
// public algorithm description.
using System.Buffers.Binary;
using System.Numerics;

namespace AeonSake.NintendoTools.Hashing;

/// <summary>MurmurHash3 (x86, 32-bit) with seed 0.</summary>
public static class Mmh3Hash
{
    /// <summary>Computes the 32-bit hash of the data.</summary>
    public static uint HashToUInt32(ReadOnlySpan<byte> data)
    {
        const uint c1 = 0xCC9E2D51;
        const uint c2 = 0x1B873593;
        uint hash = 0;
        var blocks = data.Length / 4;
        for (var i = 0; i < blocks; i++)
        {
            hash ^= Mix(BinaryPrimitives.ReadUInt32LittleEndian(data[(i * 4)..]), c1, c2);
            hash = BitOperations.RotateLeft(hash, 13) * 5 + 0xE6546B64;
        }

        uint tail = 0;
        for (var i = data.Length - 1; i >= blocks * 4; i--)
        {
            tail = (tail << 8) | data[i];
        }
        if (data.Length % 4 != 0)
        {
            hash ^= Mix(tail, c1, c2);
        }

        hash ^= (uint)data.Length;
        hash ^= hash >> 16;
        hash *= 0x85EBCA6B;
        hash ^= hash >> 13;
        hash *= 0xC2B2AE35;
        return hash ^ (hash >> 16);
    }

    private static uint Mix(uint k, uint c1, uint c2) => BitOperations.RotateLeft(k * c1, 15) * c2;
}
