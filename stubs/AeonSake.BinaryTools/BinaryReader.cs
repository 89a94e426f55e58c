// Stand-in for AeonSake.BinaryTools (no registry serves it): an endian-aware reader over a stream.
using System.Buffers.Binary;
using System.Text;

namespace AeonSake.BinaryTools;

/// <summary>Reads primitive values and strings from a stream in either byte order. Never closes the stream.</summary>
public sealed class BinaryReader : IDisposable
{
    private readonly byte[] _buffer = new byte[8];

    public BinaryReader(Stream stream, bool bigEndian = false)
    {
        BaseStream = stream;
        BigEndian = bigEndian;
    }

    public Stream BaseStream { get; }
    public bool BigEndian { get; set; }
    public long Position { get => BaseStream.Position; set => BaseStream.Position = value; }
    public long Length => BaseStream.Length;

    public void JumpTo(long position) => BaseStream.Position = position;
    public void Skip(long count) => BaseStream.Position += count;

    /// <summary>Moves forward to the next multiple of alignment.</summary>
    public void Align(int alignment)
    {
        var rest = BaseStream.Position % alignment;
        if (rest != 0) BaseStream.Position += alignment - rest;
    }

    public byte[] ReadBytes(int count)
    {
        var data = new byte[count];
        BaseStream.ReadExactly(data);
        return data;
    }

    private ReadOnlySpan<byte> Fill(int count)
    {
        BaseStream.ReadExactly(_buffer, 0, count);
        return _buffer.AsSpan(0, count);
    }

    public byte ReadByte() => Fill(1)[0];
    public sbyte ReadSByte() => (sbyte)Fill(1)[0];
    public short ReadInt16() => BigEndian ? BinaryPrimitives.ReadInt16BigEndian(Fill(2)) : BinaryPrimitives.ReadInt16LittleEndian(Fill(2));
    public ushort ReadUInt16() => BigEndian ? BinaryPrimitives.ReadUInt16BigEndian(Fill(2)) : BinaryPrimitives.ReadUInt16LittleEndian(Fill(2));
    public int ReadInt32() => BigEndian ? BinaryPrimitives.ReadInt32BigEndian(Fill(4)) : BinaryPrimitives.ReadInt32LittleEndian(Fill(4));
    public uint ReadUInt32() => BigEndian ? BinaryPrimitives.ReadUInt32BigEndian(Fill(4)) : BinaryPrimitives.ReadUInt32LittleEndian(Fill(4));
    public long ReadInt64() => BigEndian ? BinaryPrimitives.ReadInt64BigEndian(Fill(8)) : BinaryPrimitives.ReadInt64LittleEndian(Fill(8));
    public ulong ReadUInt64() => BigEndian ? BinaryPrimitives.ReadUInt64BigEndian(Fill(8)) : BinaryPrimitives.ReadUInt64LittleEndian(Fill(8));
    public float ReadSingle() => BigEndian ? BinaryPrimitives.ReadSingleBigEndian(Fill(4)) : BinaryPrimitives.ReadSingleLittleEndian(Fill(4));
    public double ReadDouble() => BigEndian ? BinaryPrimitives.ReadDoubleBigEndian(Fill(8)) : BinaryPrimitives.ReadDoubleLittleEndian(Fill(8));

    /// <summary>Reads a string of a fixed byte length (UTF-8 by default).</summary>
    public string ReadString(int length, Encoding? encoding = null) => (encoding ?? Encoding.UTF8).GetString(ReadBytes(length));

    /// <summary>Jumps to offset and reads a string of a fixed byte length; the position is left after it.</summary>
    public string ReadStringAt(long offset, int length, Encoding? encoding = null)
    {
        JumpTo(offset);
        return ReadString(length, encoding);
    }

    /// <summary>Reads a string up to its null terminator (one zero code unit of the encoding).</summary>
    public string ReadTerminatedString(Encoding? encoding = null)
    {
        encoding ??= Encoding.UTF8;
        var unit = encoding.GetByteCount("\0");
        using var bytes = new MemoryStream();
        var chunk = new byte[unit];
        while (true)
        {
            BaseStream.ReadExactly(chunk);
            if (chunk.All(b => b == 0)) break;
            bytes.Write(chunk);
        }
        return encoding.GetString(bytes.ToArray());
    }

    public string ReadTerminatedStringAt(long offset, Encoding? encoding = null)
    {
        JumpTo(offset);
        return ReadTerminatedString(encoding);
    }

    public void Dispose() { }
}
