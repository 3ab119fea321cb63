using System;
using UnityEngine;

/// <summary>
/// A car window mesh kept in compressed form (the mesh codecs), so the asset stores bytes instead of a
/// mesh; mesh rebuilds a new Mesh from them.
/// </summary>
[Serializable]
public class CarCompactMesh
{
    [SerializeField] private byte[] _vertices;
    [SerializeField] private byte[] _uv0;
    [SerializeField] private byte[] _normals;
    [SerializeField] private byte[] _indices;
    [SerializeField] private Bounds _bounds;

    /// <summary>Positions are quantized inside bounds, which must contain the mesh.</summary>
    public CarCompactMesh(Mesh source, Bounds bounds)
    {
        _bounds = bounds;
        _vertices = PositionCodec.Encode(source, bounds, PositionCodec.Format.Compressed_64bit);
        _uv0 = TexcoordCodec.Encode(source, 0);
        _normals = NormalsCodec.Encode(source);
        _indices = IndexCodec.Encode(source);
    }

    /// <summary>A new mesh on every read; the caller owns it.</summary>
    public Mesh mesh
    {
        get
        {
            var result = new Mesh();
            result.name = "CarCompactMesh";
            // Positions first: the other decoders size their arrays from the vertex count.
            PositionCodec.Decode(result, _vertices, _bounds);
            TexcoordCodec.Decode(result, 0, _uv0);
            NormalsCodec.Decode(result, _normals);
            IndexCodec.Decode(result, _indices);
            return result;
        }
    }
}
