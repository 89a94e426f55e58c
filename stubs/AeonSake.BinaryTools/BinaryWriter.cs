// Stand-in for AeonSake.BinaryTools (no registry serves it): an endian-aware writer over a stream.
using System.Buffers.Binary;
using System.Text;

namespace AeonSake.BinaryTools;

/// <summary>Writes primitive values and strings to a stream in either byte order. Never closes the stream.</summary>
public sealed class BinaryWriter : IDisposable
{
    private readonly byte[] _buffer = new byte[8];

    public BinaryWriter(Stream stream, bool bigEndian = false)
    {
        BaseStream = stream;
        BigEndian = bigEndian;
    }

    public Stream BaseStream { get; }
    public bool BigEndian { get; }
    public long Position { get => BaseStream.Position; set => BaseStream.Position = value; }

    public void JumpTo(long position) => BaseStream.Position = position;

    /// <summary>Pads with the given byte up to the next multiple of alignment.</summary>
    public void Align(int alignment, byte padding = 0) => Pad((int)((alignment - BaseStream.Position % alignment) % alignment), padding);

    public void Pad(int count, byte padding = 0)
    {
        for (var i = 0; i < count; ++i) BaseStream.WriteByte(padding);
    }

    public void Write(byte[] data) => BaseStream.Write(data);
    public void Write(ReadOnlySpan<byte> data) => BaseStream.Write(data);
    public void Write(byte value) => BaseStream.WriteByte(value);
    public void Write(sbyte value) => BaseStream.WriteByte((byte)value);

    public void Write(short value)
    {
        if (BigEndian) BinaryPrimitives.WriteInt16BigEndian(_buffer, value); else BinaryPrimitives.WriteInt16LittleEndian(_buffer, value);
        BaseStream.Write(_buffer, 0, 2);
    }

    public void Write(ushort value)
    {
        if (BigEndian) BinaryPrimitives.WriteUInt16BigEndian(_buffer, value); else BinaryPrimitives.WriteUInt16LittleEndian(_buffer, value);
        BaseStream.Write(_buffer, 0, 2);
    }

    public void Write(int value)
    {
        if (BigEndian) BinaryPrimitives.WriteInt32BigEndian(_buffer, value); else BinaryPrimitives.WriteInt32LittleEndian(_buffer, value);
        BaseStream.Write(_buffer, 0, 4);
    }

    public void Write(uint value)
    {
        if (BigEndian) BinaryPrimitives.WriteUInt32BigEndian(_buffer, value); else BinaryPrimitives.WriteUInt32LittleEndian(_buffer, value);
        BaseStream.Write(_buffer, 0, 4);
    }

    public void Write(long value)
    {
        if (BigEndian) BinaryPrimitives.WriteInt64BigEndian(_buffer, value); else BinaryPrimitives.WriteInt64LittleEndian(_buffer, value);
        BaseStream.Write(_buffer, 0, 8);
    }

    public void Write(ulong value)
    {
        if (BigEndian) BinaryPrimitives.WriteUInt64BigEndian(_buffer, value); else BinaryPrimitives.WriteUInt64LittleEndian(_buffer, value);
        BaseStream.Write(_buffer, 0, 8);
    }

    public void Write(float value)
    {
        if (BigEndian) BinaryPrimitives.WriteSingleBigEndian(_buffer, value); else BinaryPrimitives.WriteSingleLittleEndian(_buffer, value);
        BaseStream.Write(_buffer, 0, 4);
    }

    public void Write(double value)
    {
        if (BigEndian) BinaryPrimitives.WriteDoubleBigEndian(_buffer, value); else BinaryPrimitives.WriteDoubleLittleEndian(_buffer, value);
        BaseStream.Write(_buffer, 0, 8);
    }

    /// <summary>Writes the string's bytes only: no length prefix, no terminator.</summary>
    public void Write(string value, Encoding encoding) => BaseStream.Write(encoding.GetBytes(value));

    /// <summary>Writes the string followed by one zero code unit of the encoding.</summary>
    public void WriteTerminated(string value, Encoding encoding) => BaseStream.Write(encoding.GetBytes(value + "\0"));

    public void Dispose() => BaseStream.Flush();
}
