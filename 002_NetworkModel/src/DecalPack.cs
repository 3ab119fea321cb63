using System;
using UnityEngine;

/// <summary>
/// A named group of decals shown as one category of the decal selection screen.
/// </summary>
[Serializable]
public class DecalPack
{
    public string packId;
    public Texture2D icon;
    public Decal[] decals = new Decal[0];

    public Decal FindDecal(string decalId)
    {
        return Array.Find(decals, d => d.decalId == decalId);
    }
}
