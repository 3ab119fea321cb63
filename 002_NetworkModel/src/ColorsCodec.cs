/*
 * Packs a mesh's per-vertex Color32 values into bytes and restores them onto a mesh. Encode writes
 * a format byte, then one 16-bit RGB565 value per vertex, then either one shared alpha byte or one
 * alpha byte per vertex. Decode reads that layout back. Encoding quantizes through lookup tables
 * filled on first use, while decoding expands codes directly with DecodeRB and DecodeG. Decode
 * sizes its array from mesh.vertexCount, so the mesh's vertices must be set first.
 */
using System.IO;
using UnityEngine;

public static class ColorsCodec
{
    enum Format : byte
    {
        RGB565,
        RGB565_A8
    }

#region RGB565 conversion tables

	static byte[] rbTable = null;
	static byte[] gTable = null;

	/// <summary>
	/// Expands a 5-bit code by putting it in the top bits and repeating its top 3 bits below, so 0
	/// gives 0 and 31 gives 248 | 7 = 255.
	/// </summary>
	static byte DecodeRB(int val)
	{
		return (byte) ((val >> 2) | (val << 3));
	}

	/// <summary>
	/// Same expansion for a 6-bit code, repeating its top 2 bits: 63 gives 252 | 3 = 255.
	/// </summary>
	static byte DecodeG(int val)
	{
		return (byte) ((val >> 4) | (val << 2));
	}

	/// <summary>
	/// For every 8-bit value, scans all codes and keeps the one whose expansion is nearest. Ties
	/// keep the lower code because the test is strict. Example: 200 lies between code 24 (198) and
	/// code 25 (206), so rbTable[200] is 24.
	/// </summary>
	static void InitConversionTables()
	{
		if (rbTable != null && gTable != null) {
			return;
		}

		rbTable = new byte[256];
		gTable = new byte[256];
		for (int c8 = 0; c8 < 256; c8++) {
			byte val = (byte) c8;
			byte res_rb = 0;
			byte res_g = 0;
			int bestR, bestG;
			bestR = bestG = 512;

			for (byte code = 0; code < 32; code++) {
				byte decode = DecodeRB(code);
				int diff = Mathf.Abs(val - decode);
				if (diff < bestR) {
					res_rb = code;
					bestR = diff;
				}
			}
			for (byte code = 0; code < 64; code++) {
				byte decode = DecodeG(code);
				int diff = Mathf.Abs(val - decode);
				if (diff < bestG) {
					res_g = code;
					bestG = diff;
				}
			}
			rbTable[val] = res_rb;
			gTable[val] = res_g;
		}
	}
#endregion

    public static byte[] Encode(Mesh mesh)
    {
        byte[] buffer;
        using (MemoryStream outStream = new MemoryStream()) {
            using (BinaryWriter writer = new BinaryWriter(outStream)) {
                Color32[] cols = mesh.colors32;
                if (cols.Length == 0) {
                    return new byte[0];
                }

                InitConversionTables();

                // check if <alpha> channel is the same
                Format format = Format.RGB565;
                // Alpha is written once only if every vertex shares the first vertex's value.
                byte alpha = cols[0].a;
                for (int i = 1; i < cols.Length; i++) {
                    if (alpha != cols[i].a) {
                        format = Format.RGB565_A8;
                        break;
                    }
                }
                writer.Write((byte) format);

                // write colors in RGB-565 format
                for (int i = 0; i < cols.Length; i++) {
                    ushort code_r = rbTable[cols[i].r];
                    ushort code_g = gTable[cols[i].g];
                    ushort code_b = rbTable[cols[i].b];
                    // Red takes bits 15-11, green bits 10-5 and blue bits 4-0. BinaryWriter stores
                    // the value low byte first.
                    ushort encodedColor = (ushort)((code_r << 11) | (code_g << 5) | code_b);
                    writer.Write(encodedColor);
                }

                // write <alpha> channel
                if ((byte) format == (byte) Format.RGB565) {
                    writer.Write(alpha);
                } else if (format == Format.RGB565_A8) {
                    for (int i = 0; i < cols.Length; i++) {
                        writer.Write(cols[i].a);
                    }
                }
                buffer = outStream.ToArray();
            }
        }
        return buffer;
    }

    public static void Decode(Mesh mesh, byte[] srcData)
    {
        // Empty data is what Encode returns for a mesh without colors; the mesh is left untouched.
        if (srcData.Length == 0) {
            return;
        }

        int offset = 0;
        Format format = (Format) srcData[offset++];
        
        Color32[] cols = new Color32[mesh.vertexCount];

        // convert RGB565 to RGB (RGB-A8)
        for (int i = 0; i < cols.Length; i++) {
            int value = srcData[offset] | (srcData[offset + 1] << 8);
            offset += 2;                
            cols[i].r = DecodeRB(value >> 11);
            cols[i].g = DecodeG((value >> 5) & 0x3f);
            cols[i].b = DecodeRB(value & 0x1f);
        }
        
        // decode <alpha> channel
        if ((byte) format == (byte) Format.RGB565) {
            byte alpha = srcData[offset++];
            for (int i = 0; i < cols.Length; i++) {
                cols[i].a = alpha;
            }
        } else if (format == Format.RGB565_A8) {
            for (int i = 0; i < cols.Length; i++) {
                cols[i].a = srcData[offset++];
            }
        }
        
        mesh.colors32 = cols;
    }
}
