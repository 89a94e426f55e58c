// Stand-in for AeonSake.NintendoTools.Hashing (no registry serves it): CRC-32 through System.IO.Hashing.
using System.Buffers.Binary;
using System.IO.Hashing;
using System.Text;

namespace AeonSake.NintendoTools.Hashing;

/// <summary>Standard CRC-32 (IEEE); the digest is returned big-endian.</summary>
public sealed class Crc32Hash
{
    public byte[] Compute(string value) => Compute(value, Encoding.UTF8);

    public byte[] Compute(string value, Encoding encoding) => Compute(encoding.GetBytes(value));

    public byte[] Compute(ReadOnlySpan<byte> data)
    {
        var digest = new byte[4];
        BinaryPrimitives.WriteUInt32BigEndian(digest, Crc32.HashToUInt32(data));
        return digest;
    }
}
