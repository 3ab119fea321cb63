using UnityEngine;

/// <summary>
/// How a decal image is drawn: an Image keeps its own colours, a Shape is a mask tinted with the
/// colour the player picks.
/// </summary>
public class DecalDesc
{
    public enum DecalType
    {
        Image = 0,
        Shape = 1,
    }

    public DecalType decalType = DecalType.Image;
    public Texture2D texture;
}
