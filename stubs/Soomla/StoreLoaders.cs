// Stand-in for the Soomla store fork's loader API (Soomla.Store): the loaders the game hands to SoomlaStore.Initialize,
// the records of purchases they load, and the validated-purchase records the store's validation events carry.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    /// <summary>The web build's store backend: purchase pages, the market item list, and polling for purchases to collect.</summary>
    public interface IStoreWebGlLoader
    {
        SoomlaStoreWebGlLoaderCircleUpdateDelay CurrentCircleUpdateDelay { get; }
        void SetDelay(SoomlaStoreWebGlLoaderCircleUpdateDelay updateDelay);
        void GetStoreUrl(string productId, string payload, Action<SoomlaStoreWebGlLoaderResultBase<string>> onResult);
        void StartCycleLoadingNotGrabbedItems(Action<SoomlaStoreWebGlLoaderResultBase<WebGlPurchasedItemInfo>> onResult);
        void RefreshMarketItemsDeatils(Action<IEnumerable<MarketItem>> onResult);
    }

    /// <summary>The Android build's poller for purchases the game server holds and the game has not collected.</summary>
    public interface IStoreAndroidLoader
    {
        SoomlaStoreWebGlLoaderCircleUpdateDelay CurrentCircleUpdateDelay { get; }
        void StartCycleLoadingNotGrabbedItems(Action<SoomlaStoreAndroidLoaderResultBase<AndroidPurchasedItemInfo>> onResult);
    }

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

    /// <summary>How often a store loader polls the server for purchases not yet collected (seconds per kind in WebGlServerSettings).</summary>
    public enum SoomlaStoreWebGlLoaderCircleUpdateDelay
    {
        Normal,
        Fast,
    }

    /// <summary>Answer of a store loader request: the data, or an error message (null on success).</summary>
    public class SoomlaStoreWebGlLoaderResultBase<T>
    {
        public T Data { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>Answer of the Android store loader: the data, or an error message (null on success).</summary>
    public class SoomlaStoreAndroidLoaderResultBase<T>
    {
        public T Data { get; set; }
        public string ErrorMessage { get; set; }
    }
}
