using System;

/// <summary>A crate offer of the black market: how many crates, for what price in which currency; a free pack costs nothing.</summary>
[Serializable]
public class BlackMarketPack
{
    public Money.Type priceType = Money.Type.Common;
    public Money price = new Money();
    public int count = 1;
    public bool freePack;
    /// <summary>How many crates the reward screen shows (and buys again) for this pack.</summary>
    [NonSerialized] public int showCratesCount;

    public static BlackMarketPack Copy(BlackMarketPack pack)
    {
        return new BlackMarketPack
        {
            priceType = pack.priceType,
            price = new Money(pack.price),
            count = pack.count,
            freePack = pack.freePack,
            showCratesCount = pack.showCratesCount,
        };
    }
}
