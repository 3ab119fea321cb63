/// <summary>
/// CPU texels of the six faces of a square cubemap, row by row from the top, face order as CubemapFace.
/// </summary>
public class CubemapStorage<T>
{
    private readonly T[][] _faces = new T[6][];

    public CubemapStorage(int size)
    {
        this.size = size;
        for (int i = 0; i < 6; i++)
            _faces[i] = new T[size * size];
    }

    public int size { get; private set; }

    public T[] getFace(int face)
    {
        return _faces[face];
    }

    public void set(int face, int x, int y, T value)
    {
        _faces[face][y * size + x] = value;
    }
}
