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
}
