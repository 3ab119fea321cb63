// Stand-in for the Soomla store service (Soomla.Store.SoomlaStore, the game's customised fork) and its
// billing. The billing answers unpaid: a market purchase is cancelled (the store's cancel event, on a later frame,
// as the market's answer comes) unless a test's own call has set that purchase (SetTestPurchase). A paid purchase
// goes through the platform's validation events (Android: validation required, then validated; iPhone: iTunes
// validated), then the market-purchase event. On Android, Initialize starts the loader the game hands it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public static class SoomlaStore
    {
        static readonly Dictionary<string, Dictionary<string, string>> testPurchases = new Dictionary<string, Dictionary<string, string>>();

        internal static bool Initialized { get; private set; }

        public static event Action<JcPurchaseValidationAndroidRequest> OnAndroidPurchaseValidated;
        public static event Action<JcPurchaseValidationItunesRequest> OnItunesPurchaseValidated;
        public static event Action<string, string> OnAndroidPurchaseValidationRequired;

        public static bool Initialize(Func<bool> connectionCheck, IStoreAssets storeAssets, string deviceId, IStoreWebGlLoader webGlLoader, IStoreAndroidLoader androidLoader)
        {
            StoreInfo.SetStoreAssets(storeAssets);
            Initialized = true;
            if (androidLoader != null && Application.platform == RuntimePlatform.Android)
                androidLoader.StartCycleLoadingNotGrabbedItems(r => Debug.Log("SoomlaStore: loaded purchase " + r.Data?.productId + " " + r.ErrorMessage));
            return true;
        }

        public static void StartIabServiceInBg() { }
        public static void StopIabServiceInBg() { }

        /// <summary>Lets the next market purchase of this product complete, with the receipt fields the market hands
        /// on (orderId, originalJson, signature, purchaseToken or receipt...); only tests call this.</summary>
        internal static void SetTestPurchase(string productId, Dictionary<string, string> extra = null) =>
            testPurchases[productId] = extra ?? new Dictionary<string, string>();

        internal static void BuyMarketItem(PurchasableVirtualItem item, string productId, string payload)
        {
            if (!Initialized) throw new InvalidOperationException("SoomlaStore is not initialized");
            testPurchases.TryGetValue(productId, out var extra);
            testPurchases.Remove(productId);
            Billing.Answer(() =>
            {
                if (extra == null)
                {
                    Debug.Log("SoomlaStore: billing unavailable, purchase of " + productId + " not paid");
                    StoreEvents.OnMarketPurchaseCancelled(item);
                    return;
                }
                extra.TryGetValue("originalJson", out var json);
                extra.TryGetValue("orderId", out var orderId);
                extra.TryGetValue("purchaseToken", out var token);
                extra.TryGetValue("receipt", out var receipt);
                if (Application.platform == RuntimePlatform.Android)
                {
                    OnAndroidPurchaseValidationRequired?.Invoke(json, orderId);
                    OnAndroidPurchaseValidated?.Invoke(new JcPurchaseValidationAndroidRequest { productId = productId, token = token });
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    OnItunesPurchaseValidated?.Invoke(new JcPurchaseValidationItunesRequest { productId = productId, receiptData = receipt });
                item.Give(1);
                StoreEvents.OnMarketPurchase(item, payload, extra);
            });
        }

        /// <summary>The billing's answers reach the store on the next frame, as the market's callbacks do.</summary>
        sealed class Billing : MonoBehaviour
        {
            static Billing instance;

            internal static void Answer(Action answer)
            {
                if (instance == null)
                {
                    var go = new GameObject("SoomlaStore");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<Billing>();
                }
                instance.StartCoroutine(Later(answer));
            }

            static IEnumerator Later(Action answer)
            {
                yield return null;
                answer();
            }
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
