namespace Soomla.Store
{
    /// <summary>A purchase made on the web store and waiting to be collected: product, the payload given at purchase, receipt, creation time (epoch ms).</summary>
    public class WebGlPurchasedItemInfo
    {
        public string productId;
        public string payload;
        public string recept;
        public long createDate;
    }

    /// <summary>A Play purchase known to the game server and not yet collected.</summary>
    public class AndroidPurchasedItemInfo
    {
        public string productId;
        public string payload;
        public string recept;
        public long createDate;
    }
}
