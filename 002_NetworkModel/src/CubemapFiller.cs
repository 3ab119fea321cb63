using UnityEngine;

/// <summary>
/// Fills every texel of a cubemap from a function of the direction the texel looks along.
/// </summary>
public static class CubemapFiller
{
    public interface IFiller<T>
    {
        /// <summary>direction is the unit vector from the cube centre through the texel centre.</summary>
        T getColor(Vector3 direction);
    }

    public static void fillCubemap<T>(CubemapStorage<T> storage, IFiller<T> filler)
    {
        int size = storage.size;
        for (int face = 0; face < 6; face++)
        {
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    storage.set(face, x, y, filler.getColor(TexelDirection(face, x, y, size)));
                }
            }
        }
    }

    /// <summary>
    /// Direction through texel (x, y) of a face, y counted from the top row; faces in CubemapFace order
    /// (+X, -X, +Y, -Y, +Z, -Z).
    /// </summary>
    public static Vector3 TexelDirection(int face, int x, int y, int size)
    {
        float u = 2f * (x + 0.5f) / size - 1f;
        float v = 2f * (y + 0.5f) / size - 1f;
        Vector3 d;
        switch (face)
        {
            case 0: d = new Vector3(1f, -v, -u); break;
            case 1: d = new Vector3(-1f, -v, u); break;
            case 2: d = new Vector3(u, 1f, v); break;
            case 3: d = new Vector3(u, -1f, -v); break;
            case 4: d = new Vector3(u, -v, 1f); break;
            default: d = new Vector3(-u, -v, -1f); break;
        }
        return d.normalized;
    }

    /// <summary>Fills a new cubemap of the given size and uploads it.</summary>
    public static Cubemap CreateCubemap(int size, IFiller<Color> filler, string name)
    {
        var storage = new CubemapStorage<Color>(size);
        fillCubemap(storage, filler);
        var cubemap = new Cubemap(size, TextureFormat.ARGB32, true);
        cubemap.name = name;
        for (int face = 0; face < 6; face++)
            cubemap.SetPixels(storage.getFace(face), (CubemapFace)face);
        cubemap.Apply(true, true);
        return cubemap;
    }
}
