/*
 * Serializes a mesh's triangle index lists per submesh and restores them. The header holds the
 * vertex count as 16 bits and the submesh count as one byte. Each submesh then stores a 32-bit
 * index count followed by indices whose width depends on the vertex count. No format byte is
 * written: Decode recomputes the width from the stored vertex count, so GetFormat must give the
 * same answer on both sides.
 */
using System.IO;
using UnityEngine;

public static class IndexCodec
{
    enum Format : int
    {
        Compressed_8bit = 0,
        Compressed_12bit = 1,
        Compressed_16bit = 2
    }

    /// <summary>
    /// Picks the narrowest width that holds every index below vertexCount. Up to 256 vertices use
    /// one byte each, up to 4096 pack two indices into three bytes, and anything larger uses two
    /// bytes each.
    /// </summary>
    static Format GetFormat(int vertexCount)
    {
        Format format = Format.Compressed_16bit;
        if (vertexCount <= 256) {
            format = Format.Compressed_8bit;
        } else if (vertexCount <= 4096) {
            format = Format.Compressed_12bit;
        }
        return format;
    }

    public static byte[] Encode(Mesh mesh)
    {
        byte[] buffer = null;
        using (MemoryStream outStream = new MemoryStream()) {
            using (BinaryWriter writer = new BinaryWriter(outStream)) {
                writer.Write((ushort) mesh.vertexCount);
                writer.Write((byte) mesh.subMeshCount);

                Format format = GetFormat(mesh.vertexCount);

                for (int submesh = 0; submesh < mesh.subMeshCount; submesh++) {
                    int[] triangles = mesh.GetTriangles(submesh);
                    writer.Write(triangles.Length);
                    for (int i = 0; i < triangles.Length; ) {
                        if (format == Format.Compressed_8bit) {
                            writer.Write((byte) triangles[i++]);
                        } else if (format == Format.Compressed_16bit) {
                            writer.Write((ushort) triangles[i++]);
                        } else if (format == Format.Compressed_12bit) {
                            // Example: indices 0x123 and 0x456 become the ushort 0x1234 (written
                            // 0x34, 0x12) and the byte 0x56. An odd final index is paired with 0,
                            // so every pair takes three bytes.
                            ushort i1 = (ushort) triangles[i++];
                            ushort i2 = (ushort) ((i < triangles.Length) ? triangles[i++] : 0);
                            writer.Write((ushort) (i1 << 4 | (i2 >> 8)));
                            writer.Write((byte) (i2 & 0xff));
                        }
                    }
                }
                buffer = outStream.ToArray();
            }
        }
        return buffer;
    }

    public static void Decode(Mesh mesh, byte[] srcData)
    {
        if (srcData.Length == 0) {
            return;
        }

        ByteStream reader = new ByteStream(srcData);
        ushort vertexCount = reader.ReadUInt16();
        byte submeshes = reader.ReadByte();
        // Set before SetTriangles so every submesh index used below is valid.
        mesh.subMeshCount = submeshes;
        
        Format format = GetFormat(vertexCount);

        int pos = reader.offset;
        for (int submesh = 0; submesh < submeshes; submesh++) {
            // Little-endian 32-bit count, as BinaryWriter wrote it.
            int numIndices = (int) (srcData[pos] | (srcData[pos + 1] << 8) | (srcData[pos + 2] << 16) | (srcData[pos + 3] << 24));
            pos += 4;
            int[] indices = new int[numIndices];
            if (format == Format.Compressed_8bit) {
                for (int i = 0; i < numIndices; i++) {
                    indices[i] = srcData[pos];
                    pos++;
                }
            } else if (format == Format.Compressed_16bit) {
                for (int i = 0; i < numIndices; i++) {
                    indices[i] = srcData[pos] | (srcData[pos + 1] << 8);
                    pos += 2;
                }
            } else if (format == Format.Compressed_12bit) {
                // Clears the low bit to get the number of indices stored in full pairs; for
                // example, 7 gives 6.
                int limit = numIndices & 0xfffffe;
                for (int i = 0; i < limit; i += 2) {
                    int i1i2 = srcData[pos] | (srcData[pos + 1] << 8);
                    int i3 = srcData[pos + 2];
                    pos += 3;
                    indices[i] = i1i2 >> 4;
                    indices[i + 1] = ((i1i2 & 0xf) << 8) | i3;
                }
                if ((numIndices & 1) == 1) { // last index (if any)
                    int i1 = srcData[pos] | (srcData[pos + 1] << 8);
                    // Advances past all three bytes, including the zero padding the encoder wrote.
                    pos += 3;
                    indices[limit] = i1 >> 4;
                }
            }
            mesh.SetTriangles(indices, submesh);
        }
    }
}
