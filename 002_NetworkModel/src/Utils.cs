/*
 * Shared helpers for the codecs. ByteStream is a forward-only reader over a byte array whose
 * offset lets callers switch to direct indexing. RangeEncoder and RangeDecoder map floats in a box
 * to integer codes of a given bit width and back.
 */
using System;
using UnityEngine;

public class ByteStream
{
    private byte[] _data;
    /// <summary>
    /// Index of the next unread byte; each Read method advances it by the number of bytes it
    /// consumed.
    /// </summary>
    private int _readIndex;

    public ByteStream(byte[] data)
    {
        _data = data;
    }

    public int offset { get { return _readIndex; } }

    public byte ReadByte()
    {
        byte a = _data[_readIndex];
        _readIndex++;
        return a;
    }

    public ushort ReadUInt16()
    {
        ushort a = (ushort) (_data[_readIndex] | (_data[_readIndex + 1] << 8));
        _readIndex += 2;
        return a;
    }

    public int ReadUInt16AsInt32()
    {
        int a = _data[_readIndex] | (_data[_readIndex + 1] << 8);
        _readIndex += 2;
        return a;
    }

    public uint ReadUInt32()
    {
        uint a = BitConverter.ToUInt32(_data, _readIndex);
        _readIndex += 4;
        return a;
    }

    public int ReadInt32()
    {
        int a = BitConverter.ToInt32(_data, _readIndex);
        _readIndex += 4;
        return a;
    }

    public float ReadSingle()
    {
        float a = BitConverter.ToSingle(_data, _readIndex);
        _readIndex += 4;
        return a;
    }
}

public class RangeEncoder
{
    private float factor;
    private float offset;
    
    public RangeEncoder(float minVal, float maxVal, int bitCount)
    {
        // The span uses rounded bounds, which are exact for the whole-unit boxes PositionCodec and
        // TexcoordCodec produce. Example: a span of 8 with 16 bits gives 8192 steps per unit.
        uint range = (uint) (Mathf.RoundToInt(maxVal) - Mathf.RoundToInt(minVal));
        factor = (1 << bitCount) / range;
        offset = minVal;
    }
    
    public uint Encode(float val, float roundOffset = 0)
    {
        return (uint) ((val - offset) * factor + roundOffset);
    }
}

public class RangeDecoder
{
    public float factor;
    public float offset;

    public RangeDecoder(float minVal, float maxVal, int bitCount)
    {
        uint range = (uint) (Mathf.RoundToInt(maxVal) - Mathf.RoundToInt(minVal));
        // Inverse of the encoder's factor, for example 1 / 8192 for a span of 8 at 16 bits.
        factor = 1.0f / ((1 << bitCount) / range);
        offset = minVal;
    }
    
    public float Decode(uint val)
    {
        return val * factor + offset;
    }
}
