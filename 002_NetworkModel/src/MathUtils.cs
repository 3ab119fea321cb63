using UnityEngine;

/// <summary>
/// Allocation-free math on refs for per-frame shadow and AO geometry.
/// </summary>
public static class MathUtils
{
    public static float Dot(ref Vector3 a, ref Vector3 b)
    {
        return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public static float Min(float a, float b, float c)
    {
        return a < b ? (a < c ? a : c) : (b < c ? b : c);
    }

    public static float Max(float a, float b, float c)
    {
        return a > b ? (a > c ? a : c) : (b > c ? b : c);
    }

    /// <summary>result = a * b; result may not be a or b.</summary>
    public static void MatrixMultiply4x4(ref Matrix4x4 a, ref Matrix4x4 b, ref Matrix4x4 result)
    {
        for (int r = 0; r < 4; r++)
        {
            for (int c = 0; c < 4; c++)
            {
                result[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
            }
        }
    }

    /// <summary>result = m * (p, 1) without the perspective divide, for affine (and orthographic) matrices.</summary>
    public static void MatrixMultiplyPointFast(ref Vector3 result, ref Matrix4x4 m, ref Vector3 p)
    {
        float x = p.x, y = p.y, z = p.z;
        result.x = m.m00 * x + m.m01 * y + m.m02 * z + m.m03;
        result.y = m.m10 * x + m.m11 * y + m.m12 * z + m.m13;
        result.z = m.m20 * x + m.m21 * y + m.m22 * z + m.m23;
    }
}
