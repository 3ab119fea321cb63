/*
 * Quantizes mesh vertex positions into bytes and restores them. The ComputeBoundingVolume
 * overloads build a box, from one mesh or from every mesh below a GameObject, whose axes start on
 * a whole unit and span a power of two. Encode and Decode must be given the same box, because only
 * a format byte is stored with the data. The formats are raw floats, 64-bit packing (23, 18 and 23
 * bits for x, y, z) and 48-bit packing (16 bits each). Decode infers the vertex count from the
 * data length.
 */
using System.IO;
using UnityEngine;

public static class PositionCodec
{
    public enum Format : byte
    {
        Uncompressed_96bit, // x,y,z are floats
        Compressed_64bit,
        Compressed_48bit
    }

    public static Bounds ComputeBoundingVolume(GameObject root)
    {
        Bounds bounds;
        bounds = new Bounds();
        // Starts with min above max so the first Encapsulate takes that mesh's box.
        bounds.min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        bounds.max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        MeshFilter[] meshFilters = root.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter meshFilter in meshFilters) {
            if (meshFilter.sharedMesh != null) {
                // Mesh bounds are in each mesh's local space; the children's transforms are not
                // applied.
                bounds.Encapsulate(meshFilter.sharedMesh.bounds);
            }
        }

        // align the boundary to whole units and extend each axis to a power-of-two range
        Vector3 minVal = bounds.min;
        Vector3 maxVal = bounds.max;
        PatchToPotRange(ref minVal.x, ref maxVal.x);
        PatchToPotRange(ref minVal.y, ref maxVal.y);
        PatchToPotRange(ref minVal.z, ref maxVal.z);
        bounds.min = minVal;
        bounds.max = maxVal;

        return bounds;
    }

    public static Bounds ComputeBoundingVolume(Mesh mesh)
    {
        Bounds bounds = mesh.bounds;

        // align the boundary to whole units and extend each axis to a power-of-two range
        Vector3 minVal = bounds.min;
        Vector3 maxVal = bounds.max;
        PatchToPotRange(ref minVal.x, ref maxVal.x);
        PatchToPotRange(ref minVal.y, ref maxVal.y);
        PatchToPotRange(ref minVal.z, ref maxVal.z);
        bounds.min = minVal;
        bounds.max = maxVal;

        return bounds;
    }

    /// <summary>
    /// Example: min -1.3 and max 2.2 give count 3 - (-2) = 5, so min becomes -2 and max becomes -2
    /// + NextPowerOfTwo(6) = 6. The +1 leaves at least one whole unit above the data. The
    /// power-of-two span makes (1 &lt;&lt; bitCount) / range in RangeEncoder a whole number for
    /// spans up to 2^bitCount.
    /// </summary>
    private static void PatchToPotRange(ref float minVal, ref float maxVal)
    {
        int count = Mathf.CeilToInt(maxVal) - Mathf.FloorToInt(minVal);
        minVal = Mathf.Floor(minVal);
        maxVal = minVal + Mathf.Max(Mathf.NextPowerOfTwo(count + 1), 1);
    }

    #region Position encoding/decoding functions

    public static byte[] Encode(Mesh mesh, Bounds bounds, Format format)
    {
        byte[] buffer = null;
        using (MemoryStream outStream = new MemoryStream()) {
            using (BinaryWriter writer = new BinaryWriter(outStream)) {
                Vector3[] vertices = mesh.vertices;
                writer.Write((byte) format);
                if ((byte) format == (byte) Format.Uncompressed_96bit) {
                    for (int i = 0; i < vertices.Length; i++) {
                        writer.Write(vertices[i].x);
                        writer.Write(vertices[i].y);
                        writer.Write(vertices[i].z);
                    }
                } else if (format == Format.Compressed_64bit) {
                    RangeEncoder xRange = new RangeEncoder(bounds.min.x, bounds.max.x, 23);
                    RangeEncoder yRange = new RangeEncoder(bounds.min.y, bounds.max.y, 18);
                    RangeEncoder zRange = new RangeEncoder(bounds.min.z, bounds.max.z, 23);
                    for (int i = 0; i < vertices.Length; i++) {
                        // Adding 0.5 before truncation rounds each value to the nearest step.
                        uint qx = xRange.Encode(vertices[i].x, 0.5f);
                        uint qy = yRange.Encode(vertices[i].y, 0.5f);
                        uint qz = zRange.Encode(vertices[i].z, 0.5f);

                        // qx fills the top 23 bits of b1, and the high 9 of y's 18 bits fill its
                        // low 9. The shift into b2 keeps only y's low 9 bits, at the top, above
                        // the 23 bits of z.
                        uint b1 = (qx << 9) | (qy >> 9);
                        uint b2 = (qy << 23) | qz;

                        writer.Write(b1);
                        writer.Write(b2);
                    }
                } else if (format == Format.Compressed_48bit) {
                    RangeEncoder xRange = new RangeEncoder(bounds.min.x, bounds.max.x, 16);
                    RangeEncoder yRange = new RangeEncoder(bounds.min.y, bounds.max.y, 16);
                    RangeEncoder zRange = new RangeEncoder(bounds.min.z, bounds.max.z, 16);
                    for (int i = 0; i < vertices.Length; i++) {
                        // Example with a span of 8 units: the factor is 65536 / 8 = 8192, so a
                        // value 1.25 above the minimum encodes as 10240 and decodes to 10240 /
                        // 8192 = 1.25.
                        writer.Write((ushort) xRange.Encode(vertices[i].x, 0.5f));
                        writer.Write((ushort) yRange.Encode(vertices[i].y, 0.5f));
                        writer.Write((ushort) zRange.Encode(vertices[i].z, 0.5f));
                    }
                }
                buffer = outStream.ToArray();
            }
        }
        return buffer;
    }

    public static void Decode(Mesh mesh, byte[] srcData, Bounds bounds)
    {
        ByteStream reader = new ByteStream(srcData);

        Vector3[] vertices = null;

        Format format = (Format) reader.ReadByte();
        if ((byte) format == (byte) Format.Uncompressed_96bit) {
            // The data is one format byte plus 12, 8 or 6 bytes per vertex, depending on the
            // format.
            int numVertices = (srcData.Length - 1) / 12;
            vertices = new Vector3[numVertices];
            for (int i = 0; i < numVertices; i++) {
                vertices[i].x = reader.ReadSingle();
                vertices[i].y = reader.ReadSingle();
                vertices[i].z = reader.ReadSingle();
            }
        } else if (format == Format.Compressed_64bit) {
            int numVertices = (srcData.Length - 1) / 8;
            vertices = new Vector3[numVertices];
            RangeDecoder xRange = new RangeDecoder(bounds.min.x, bounds.max.x, 23);
            RangeDecoder yRange = new RangeDecoder(bounds.min.y, bounds.max.y, 18);
            RangeDecoder zRange = new RangeDecoder(bounds.min.z, bounds.max.z, 23);

            // Copies factors and offsets to locals so the loop does plain multiply-adds, the same
            // arithmetic as RangeDecoder.Decode.
            float xf = xRange.factor;
            float xo = xRange.offset;
            float yf = yRange.factor;
            float yo = yRange.offset;
            float zf = zRange.factor;
            float zo = zRange.offset;

            int pos = reader.offset;
            for (int i = 0; i < numVertices; i++) {
                int b1 = (int) (srcData[pos] | (srcData[pos + 1] << 8) | (srcData[pos + 2] << 16) | (srcData[pos + 3] << 24));
                int b2 = (int) (srcData[pos + 4] | (srcData[pos + 5] << 8) | (srcData[pos + 6] << 16) | (srcData[pos + 7] << 24));
                pos += 8;

                // b1 and b2 are signed, so the right shifts copy the sign bit; the masks strip it
                // and keep each code non-negative.
                vertices[i].x = xf * ((b1 >> 9) & 0x7fffff) + xo;
                vertices[i].y = yf * (((b1 & 0x1ff) << 9) | ((b2 >> 23) & 0x1ff)) + yo;
                vertices[i].z = zf * (b2 & 0x7fffff) + zo;
            }
        } else if (format == Format.Compressed_48bit) {
            int numVertices = (srcData.Length - 1) / 6;
            vertices = new Vector3[numVertices];
            RangeDecoder xRange = new RangeDecoder(bounds.min.x, bounds.max.x, 16);
            RangeDecoder yRange = new RangeDecoder(bounds.min.y, bounds.max.y, 16);
            RangeDecoder zRange = new RangeDecoder(bounds.min.z, bounds.max.z, 16);

            float xf = xRange.factor;
            float xo = xRange.offset;
            float yf = yRange.factor;
            float yo = yRange.offset;
            float zf = zRange.factor;
            float zo = zRange.offset;

            int pos = reader.offset;
            for (int i = 0; i < numVertices; i++) {
                // Each coordinate is a little-endian ushort, matching the writer.
                vertices[i].x = xf * (srcData[pos] | srcData[pos + 1] << 8) + xo;
                vertices[i].y = yf * (srcData[pos + 2] | srcData[pos + 3] << 8) + yo;
                vertices[i].z = zf * (srcData[pos + 4] | srcData[pos + 5] << 8) + zo;
                pos += 6;
            }
        }
        mesh.vertices = vertices;
    }
    #endregion

}
