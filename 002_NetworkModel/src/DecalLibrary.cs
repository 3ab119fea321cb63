/*
 * Loads the decal library asset lazily on first access and searches its packs. Every lookup is a
 * linear scan in array order. String ids are matched by pack, then by decal; short ids are matched
 * across every decal of every pack. In each case the first match wins, and no match gives null.
 */
using UnityEngine;

/// <summary>
/// All decal packs, loaded once from Resources "DecalLibrary".
/// </summary>
public class DecalLibrary : ScriptableObject
{
    public DecalPack[] packs = new DecalPack[0];

    private static DecalLibrary _instance;

    public static DecalLibrary instance
    {
        get
        {
            // The load is tried only while _instance is null, so a failed load is retried on the
            // next access.
            if (_instance == null)
                _instance = ResourcesLoader.Load<DecalLibrary>("DecalLibrary");
            return _instance;
        }
    }

    public DecalPack FindDecalPack(string packId)
    {
        foreach (var pack in packs)
            if (pack.packId == packId)
                return pack;
        return null;
    }

    /// <summary>
    /// Null when the pack or the decal in it is missing.
    /// </summary>
    public Decal FindDecal(string packId, string decalId)
    {
        DecalPack pack = FindDecalPack(packId);
        return pack != null ? pack.FindDecal(decalId) : null;
    }

    /// <summary>
    /// Looks the decal id up in every pack; the first match wins.
    /// </summary>
    public Decal FindDecal(string decalId)
    {
        foreach (var pack in packs)
        {
            Decal decal = pack.FindDecal(decalId);
            if (decal != null)
                return decal;
        }
        return null;
    }

    public string GetPackIdByShortDecalId(short shortId)
    {
        DecalPack pack;
        Decal decal = FindByShortId(shortId, out pack);
        // The pack comes from the same scan as the decal, so the id returned is that decal's own
        // pack.
        return decal != null ? pack.packId : null;
    }

    public string GetDecalIdByShortId(short shortId)
    {
        DecalPack pack;
        Decal decal = FindByShortId(shortId, out pack);
        return decal != null ? decal.decalId : null;
    }

    /// <summary>
    /// found is assigned on every path, as out requires, and is null when nothing matches.
    /// </summary>
    private Decal FindByShortId(short shortId, out DecalPack found)
    {
        foreach (var pack in packs)
        {
            foreach (var decal in pack.decals)
            {
                // Packs and decals are visited in array order, so the first decal with this short
                // id wins.
                if (decal.shortId == shortId)
                {
                    found = pack;
                    return decal;
                }
            }
        }
        found = null;
        return null;
    }
}
