using UnityEngine;

/// <summary>
/// Two same-sized render textures for repeated filter passes: each pass reads First and writes
/// Second, then Swap makes the result First.
/// </summary>
public class RenderTexturePair
{
    public RenderTexture First { get; private set; }
    public RenderTexture Second { get; private set; }

    public void Create(int width, int height, RenderTextureFormat format)
    {
        Release();
        First = new RenderTexture(width, height, 0, format);
        Second = new RenderTexture(width, height, 0, format);
        First.Create();
        Second.Create();
    }

    public void Swap()
    {
        var t = First;
        First = Second;
        Second = t;
    }

    public void Release()
    {
        if (First != null)
            Object.DestroyImmediate(First);
        if (Second != null)
            Object.DestroyImmediate(Second);
        First = Second = null;
    }
}
