using UnityEngine;

/// <summary>The crate packs on sale: one and ten iron (common money) crates, one and ten platinum (premium) crates.</summary>
public class BlackMarketPacks : MonoBehaviour
{
    public BlackMarketPack ironX1 = new BlackMarketPack { priceType = Money.Type.Common, count = 1 };
    public BlackMarketPack ironX10 = new BlackMarketPack { priceType = Money.Type.Common, count = 10 };
    public BlackMarketPack platinumX1 = new BlackMarketPack { priceType = Money.Type.Premium, count = 1 };
    public BlackMarketPack platinumX10 = new BlackMarketPack { priceType = Money.Type.Premium, count = 10 };
}
