namespace Soomla.Store
{
    /// <summary>A validated Play purchase, to be logged with the game server: product and purchase token.</summary>
    public class JcPurchaseValidationAndroidRequest
    {
        public string productId;
        public string token;
    }

    /// <summary>A validated App Store purchase, to be logged with the game server: product and receipt.</summary>
    public class JcPurchaseValidationItunesRequest
    {
        public string productId;
        public string receiptData;
    }
}
