// Stand-in for the Soomla store service (Soomla.Store.SoomlaStore, the game's customised fork) and its
// billing: the billing answers unpaid, so no market purchase completes unless a test's own call has
// set that purchase (SetTestPurchase). The fork's loader and validation-request types are the game's
// own (this assembly can't see them), so they are taken as object here and the validation events take
// any one-argument handler (see ValidationEvent).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    /// <summary>
    /// Event whose argument type lives in the game assembly: handlers are added with += from a
    /// method group of any one-argument signature.
    /// </summary>
    public sealed class ValidationEvent
    {
        readonly List<Delegate> handlers = new List<Delegate>();

        public static ValidationEvent operator +(ValidationEvent e, Delegate handler)
        {
            e = e ?? new ValidationEvent();
            if (handler != null) e.handlers.Add(handler);
            return e;
        }
    }

    public static class SoomlaStore
    {
        static readonly Dictionary<string, Dictionary<string, string>> testPurchases = new Dictionary<string, Dictionary<string, string>>();

        internal static bool Initialized { get; private set; }

        public static ValidationEvent OnAndroidPurchaseValidated = new ValidationEvent();
        public static ValidationEvent OnItunesPurchaseValidated = new ValidationEvent();
        public static event Action<string, string> OnAndroidPurchaseValidationRequired;

        public static bool Initialize(Func<bool> connectionCheck, IStoreAssets storeAssets, string deviceId, object webGlLoader, object androidLoader)
        {
            StoreInfo.SetStoreAssets(storeAssets);
            Initialized = true;
            return true;
        }

        public static void StartIabServiceInBg() { }
        public static void StopIabServiceInBg() { }

        /// <summary>Lets the next market purchase of this product complete, with the receipt fields the market hands
        /// on (orderId, JSON, signature...); only tests call this.</summary>
        internal static void SetTestPurchase(string productId, Dictionary<string, string> extra = null) =>
            testPurchases[productId] = extra ?? new Dictionary<string, string>();

        internal static void BuyMarketItem(PurchasableVirtualItem item, string productId, string payload)
        {
            if (!Initialized) throw new InvalidOperationException("SoomlaStore is not initialized");
            if (!testPurchases.TryGetValue(productId, out var extra))
            {
                Debug.Log("SoomlaStore: billing unavailable, purchase of " + productId + " not paid");
                return;
            }
            testPurchases.Remove(productId);
            item.Give(1);
            StoreEvents.OnMarketPurchase(item, payload, extra);
        }
    }

    /// <summary>The store's events: a market purchase paid (with the market's receipt fields), or cancelled.</summary>
    public static class StoreEvents
    {
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
    }

    /// <summary>The fork's WebGL store message: which item a web purchase is for, and its payload.</summary>
    public static class WebGLCustomImpl
    {
        public class SoomlaStoreWebGlMessage
        {
            public string itemId;
            public string payload;
        }
    }
}
