/*
 * Encodes one UV channel (uv for stream 0, uv2 for any other index) as 16-bit codes inside a
 * bounding box stored in the data, and decodes it back. Encode writes the padded box as four
 * floats, then one ushort pair per vertex. Decode rebuilds the same range decoders from those
 * floats, so no outside bounds are needed. Decode takes its vertex count from mesh.vertexCount, so
 * positions must already be set.
 */
using System.IO;
using UnityEngine;

public static class TexcoordCodec
{
    /// <summary>
    /// Same padding as in PositionCodec: UVs in [0, 1] give count 1 and a box from 0 to
    /// NextPowerOfTwo(2) = 2.
    /// </summary>
    private static void PatchToPotRange(ref float minVal, ref float maxVal)
    {
        int count = Mathf.CeilToInt(maxVal) - Mathf.FloorToInt(minVal);
        minVal = Mathf.Floor(minVal);
        maxVal = minVal + Mathf.Max(Mathf.NextPowerOfTwo(count + 1), 1);
    }

	#region Texcoord encoding/decoding functions

	public static byte[] Encode(Mesh mesh, int streamIndex)
	{
		byte[] buffer = null;
		using (MemoryStream outStream = new MemoryStream()) {
            using (BinaryWriter writer = new BinaryWriter(outStream)) {
                Vector2[] uvMap = (streamIndex == 0) ? mesh.uv : mesh.uv2;
                // A missing channel encodes as empty data, which Decode skips, leaving that
                // channel unset.
                if (uvMap.Length == 0) {
                    return new byte[0];
                }

                // compute bounding-box
                Vector2 minVal = new Vector2(float.MaxValue, float.MaxValue);
                Vector2 maxVal = new Vector2(float.MinValue, float.MinValue);
                for (int i = 0; i < uvMap.Length; i++) {
                    minVal.x = Mathf.Min(minVal.x, uvMap[i].x);
                    minVal.y = Mathf.Min(minVal.y, uvMap[i].y);
                    maxVal.x = Mathf.Max(maxVal.x, uvMap[i].x);
                    maxVal.y = Mathf.Max(maxVal.y, uvMap[i].y);
                }
                // align the boundary to whole units and extend each axis to a power-of-two range
                PatchToPotRange(ref minVal.x, ref maxVal.x);
                PatchToPotRange(ref minVal.y, ref maxVal.y);

                // write bounding-box
                writer.Write(minVal.x);
                writer.Write(minVal.y);
                writer.Write(maxVal.x);
                writer.Write(maxVal.y);

                // compress values using the specified bounding-box
                RangeEncoder xRange = new RangeEncoder(minVal.x, maxVal.x, 16);
                RangeEncoder yRange = new RangeEncoder(minVal.y, maxVal.y, 16);
                for (int i = 0; i < uvMap.Length; i++) {
                    // No round offset is passed, so codes truncate to the lower step. Example with
                    // a box from 0 to 2: the factor is 65536 / 2 = 32768, so u = 0.5 encodes as
                    // 16384 and decodes to 0.5.
                    writer.Write((ushort) xRange.Encode(uvMap[i].x));
                    writer.Write((ushort) yRange.Encode(uvMap[i].y));
                }
                buffer = outStream.ToArray();
            }
        }
        return buffer;
	}

    public static void Decode(Mesh mesh, int streamIndex, byte[] srcData)
    {
        if (srcData.Length == 0) {
            return;
        }

        // Layout: 16 bytes of box (min x, min y, max x, max y) followed by 4 bytes per vertex.
        ByteStream reader = new ByteStream(srcData);

        // read bounding-box
        float bbMinX = reader.ReadSingle();
        float bbMinY = reader.ReadSingle();
        float bbMaxX = reader.ReadSingle();
        float bbMaxY = reader.ReadSingle();

        RangeDecoder xRange = new RangeDecoder(bbMinX, bbMaxX, 16);
        RangeDecoder yRange = new RangeDecoder(bbMinY, bbMaxY, 16);

        // decompress values
        float xFactor = xRange.factor;
        float xOffset = xRange.offset;
        float yFactor = yRange.factor;
        float yOffset = yRange.offset;

        int vertexCount = mesh.vertexCount;
        int pos = reader.offset;

        Vector2[] uvMap = new Vector2[vertexCount];
        for (int i = 0; i < vertexCount; i++) {
            // Each code is a little-endian ushort, x before y as written.
            uvMap[i].x = xFactor * (srcData[pos]     | (srcData[pos + 1] << 8)) + xOffset;
            uvMap[i].y = yFactor * (srcData[pos + 2] | (srcData[pos + 3] << 8)) + yOffset;
            pos += 4;
        }

        if (streamIndex == 0) {
            mesh.uv = uvMap;
        } else {
            mesh.uv2 = uvMap;
        }
    }
    #endregion
}
