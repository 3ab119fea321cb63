using System;
using UnityEngine;

/// <summary>
/// A decal of a DecalPack. decalId is unique over the whole library; shortId is the compact id the
/// profile stores (NetworkModel.Decal.ShortDecalId).
/// </summary>
[Serializable]
public class Decal : DecalDesc
{
    public string decalId;
    public short shortId;
    public Texture2D icon;
    public Money price = new Money();

    /// <summary>
    /// The short id the library gives this decal id; -1 (with an error) for an id not in the library.
    /// </summary>
    public static short GetShortDecalId(string decalId)
    {
        Decal decal = DecalLibrary.instance.FindDecal(decalId);
        if (decal == null)
        {
            Debug.LogError("Unknown decal " + decalId);
            return -1;
        }
        return decal.shortId;
    }
}
