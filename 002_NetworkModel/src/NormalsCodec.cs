/*
 * Packs each vertex normal into three bytes as two 12-bit angles and restores them. Encode
 * normalizes each normal and maps its azimuth (alpha, from Atan2 of x and z) and elevation (beta,
 * from Asin of y) to codes 0 to 4095. Decode splits the codes and looks up sines and cosines in
 * tables it fills on its first call. The number of normals comes from the data length at three
 * bytes each, not from the mesh.
 */
using System.IO;
using UnityEngine;

public static class NormalsCodec
{
	private struct SinCos
	{
		public float sin;
		public float cos;
	}
    static bool _isDecodeTableInited = false;
    static SinCos[] _sinCosAlpha = new SinCos[4096];
    static SinCos[] _sinCosBeta  = new SinCos[4096];

    public static byte[] Encode(Mesh mesh)
    {
        byte[] buffer;
        using (MemoryStream outStream = new MemoryStream()) {
            using (BinaryWriter writer = new BinaryWriter(outStream)) {
                Vector3[] normals = mesh.normals;
                if (normals.Length == 0) {
                    return new byte[0];
                }

                const uint RANGE = 4095;
                for (int i = 0; i < normals.Length; i++) {
                    Vector3 normal = normals[i].normalized;

                    float beta = Mathf.Asin(normal.y); // [-PI/2; PI/2]
                    uint code_beta = (uint) ((beta / Mathf.PI + 0.5f) * RANGE + 0.5f);

                    uint code_alpha = 0;
                    // At the poles cos(beta) is zero, so x and z decode to zero whatever alpha is;
                    // alpha is left at 0.
                    if (code_beta != 0 && code_beta != RANGE) {
                        float alpha = Mathf.Atan2(normal.x, normal.z); // [-PI; PI]
                        code_alpha = (uint) ((alpha * (0.5f / Mathf.PI) + 0.5f) * RANGE + 0.5f);
                    }

                    byte b1 = (byte) (code_alpha >> 4);
                    // Alpha takes the top 12 bits and beta the low 12. Example: normal (0,0,1)
                    // gives both codes 2048, written as 0x80, 0x08, 0x00.
                    byte b2 = (byte) ((code_alpha & 0xf) << 4 | (code_beta >> 8));
                    byte b3 = (byte) (code_beta & 0xff);

                    writer.Write(b1);
                    writer.Write(b2);
                    writer.Write(b3);
                }
                buffer = outStream.ToArray();
            }
        }
        return buffer;
    }

    static void InitDecodeTable()
    {
        // Entry i holds sin and cos of the angle that code i stands for, undoing the encoder's
        // mapping.
        const float SCALE = 1.0f / 4095;
        for (int i = 0; i < 4096; i++) {
            float angle_alpha = i * SCALE * Mathf.PI * 2 - Mathf.PI;
            float angle_beta = i * SCALE * Mathf.PI - Mathf.PI / 2;
            _sinCosAlpha[i].sin = Mathf.Sin(angle_alpha);
            _sinCosAlpha[i].cos = Mathf.Cos(angle_alpha);
            _sinCosBeta[i].sin = Mathf.Sin(angle_beta);
            _sinCosBeta[i].cos = Mathf.Cos(angle_beta);
        }
    }
    
    /// <summary>
    /// Spherical to Cartesian; the ref arguments let it fill the array element in place.
    /// </summary>
    static void UnpackNormal(ref Vector3 normal, ref SinCos alfa, ref SinCos beta)
    {
        normal.x = alfa.sin * beta.cos;
        normal.y =  beta.sin;
        normal.z = alfa.cos * beta.cos;
    }

    public static void Decode(Mesh mesh, byte[] srcData)
    {
        if (srcData.Length == 0) {
            return;
        }

        if (!_isDecodeTableInited) {
            InitDecodeTable();
            _isDecodeTableInited = true;
        }

        int numNormals = srcData.Length / 3;

        int pos = 0;
        Vector3[] normals = new Vector3[numNormals];
        for (int i = 0; i < numNormals; i++) {
            // The first byte is the highest; 0x800800 splits into alpha 0x800 and beta 0x800.
            int packedNormal = srcData[pos + 2] | (srcData[pos + 1] << 8) | (srcData[pos] << 16);
            int code_alpha = packedNormal >> 12;
            int code_beta = packedNormal & 0x00000FFF;
            UnpackNormal(ref normals[i], ref _sinCosAlpha[code_alpha], ref _sinCosBeta[code_beta]);

            pos += 3;
        }
        mesh.normals = normals;
	}
}
