using System;
using System.Buffers.Binary;
using System.Text;

/// <summary>
/// One growable byte buffer with a single read/write position. Numbers are little-endian; every
/// Write has the Read that takes the same bytes back: Int8 and Bool are 1 byte, Int32 and Float 4.
/// ReadInt16 takes 2 bytes, ReadASCIIString(n) n bytes without their trailing NULs and
/// ReadUTF8String(n) n bytes of UTF-8.
/// </summary>
public class DataBuffer
{
    private byte[] m_Buffer = new byte[0];
    private int m_nPos = 0;

    public void AllocBuffer(int nSize)
    {
        m_Buffer = new byte[nSize];
        m_nPos = 0;
    }

    /// <summary>
    /// Reads from the start of the given bytes, which are used as they are, not copied.
    /// </summary>
    public void Attach(byte[] data)
    {
        m_Buffer = data;
        m_nPos = 0;
    }

    /// <summary>
    /// The whole buffer, which may be longer than what was written; GetPos gives the used length.
    /// </summary>
    public byte[] GetBuffer()
    {
        return m_Buffer;
    }

    public int GetPos()
    {
        return m_nPos;
    }

    // Returns the span of the next nLen bytes and moves past them.
    private Span<byte> Take(int nLen)
    {
        m_nPos += nLen;
        return m_Buffer.AsSpan(m_nPos - nLen, nLen);
    }

    // Take for writing: the buffer first grows (at least doubling) when the bytes do not fit.
    private Span<byte> Reserve(int nLen)
    {
        if (m_nPos + nLen > m_Buffer.Length)
        {
            Array.Resize(ref m_Buffer, Math.Max(m_nPos + nLen, m_Buffer.Length * 2));
        }
        return Take(nLen);
    }

    public void WriteInt8(byte value)
    {
        Reserve(1)[0] = value;
    }

    public void WriteBool(bool value)
    {
        WriteInt8((byte)(value ? 1 : 0));
    }

    public void WriteInt32(int value)
    {
        BinaryPrimitives.WriteInt32LittleEndian(Reserve(4), value);
    }

    public void WriteFloat(float value)
    {
        BinaryPrimitives.WriteSingleLittleEndian(Reserve(4), value);
    }

    public void WriteBytes(byte[] data, int nLen)
    {
        data.AsSpan(0, nLen).CopyTo(Reserve(nLen));
    }

    public byte ReadInt8()
    {
        return Take(1)[0];
    }

    public bool ReadBool()
    {
        return ReadInt8() != 0;
    }

    public Int16 ReadInt16()
    {
        return BinaryPrimitives.ReadInt16LittleEndian(Take(2));
    }

    public int ReadInt32()
    {
        return BinaryPrimitives.ReadInt32LittleEndian(Take(4));
    }

    public float ReadFloat()
    {
        return BinaryPrimitives.ReadSingleLittleEndian(Take(4));
    }

    public byte[] ReadBytes(int nLen)
    {
        return Take(nLen).ToArray();
    }

    /// <summary>
    /// A fixed-length field: "127.0.0.1" in a 16-byte field is followed by 7 NULs, which are
    /// dropped.
    /// </summary>
    public string ReadASCIIString(int nLen)
    {
        return Encoding.ASCII.GetString(Take(nLen)).TrimEnd('\0');
    }

    public string ReadUTF8String(int nLen)
    {
        return Encoding.UTF8.GetString(Take(nLen));
    }
}
