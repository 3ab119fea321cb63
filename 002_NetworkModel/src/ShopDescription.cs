/*
 * Builds the in-app store catalog from the serialized money packs and products, registers it with
 * the Soomla store, and routes purchase results back to callers and into profile and analytics
 * data. Awake fills static lookup tables once: each money pack becomes a VirtualCurrencyPack, and
 * each product becomes two SingleUseVG goods, an "_unchecked" one sold through the market and a
 * plain one bought with one unit of the unchecked good. Purchase stores caller callbacks in
 * actions under the ID actually bought and starts Buy. Market purchases then pass through
 * PurchaseCheck.AfterPurchaseCheck, and ConsumeInternal later delivers the item, logs analytics
 * and invokes the stored callback. All state is static and shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using com.cyrevex.dragracing.protocol.store;
using Soomla;
using Soomla.Store;
using UnityEngine;
using Random = UnityEngine.Random;

public class ShopDescription : MonoBehaviour
{
    public const string PREMIUM_INGAME_CURRENCY_ITEM_ID = "currency_premium10";

    public const string PREMIUM_BOUGHT_CURRENCY_ITEM_ID = "currency_premium10_bought";

    /// <summary>
    /// The old premium IDs are kept only so ConvertObsoleteCurrencies can move their balances into
    /// the current premium currencies at ten new units per old unit.
    /// </summary>
    public const string PREMIUM_OLD_INGAME_CURRENCY_ITEM_ID = "currency_premium";

    public const string PREMIUM_OLD_BOUGHT_CURRENCY_ITEM_ID = "currency_premium_bought";

    public const string COMMON_INGAME_CURRENCY_ITEM_ID = "currency_common";

    public const string COMMON_BOUGHT_CURRENCY_ITEM_ID = "currency_common_bought";

    public const string PREMIUM_CURRENCY_ITEM_ID_INTERNAL = "currency_premium_unchecked";

    public const string COMMON_CURRENCY_ITEM_ID_INTERNAL = "currency_common_unchecked";

    /// <summary>
    /// Asset set handed to SoomlaStore.Initialize: the packs and goods come from Awake, while the
    /// currencies and the single category are fixed.
    /// </summary>
    public class StoreAssetsImpl : IStoreAssets
    {
        private VirtualCurrencyPack[] currencyPacks;
        private VirtualGood[] goods;

        /// <summary>
        /// These currency definitions are shared by every StoreAssetsImpl. Their item IDs are the
        /// constants above, which the rest of the class passes to StoreInfo.GetItemByItemId.
        /// </summary>
        public static VirtualCurrency PREMIUM_CURRENCY_INGAME = new VirtualCurrency("Gold", "", PREMIUM_INGAME_CURRENCY_ITEM_ID);
        public static VirtualCurrency PREMIUM_CURRENCY_BOUGHT = new VirtualCurrency("Gold_bought", "", PREMIUM_BOUGHT_CURRENCY_ITEM_ID);
        public static VirtualCurrency OLD_PREMIUM_CURRENCY_INGAME = new VirtualCurrency("Old Gold", "", PREMIUM_OLD_INGAME_CURRENCY_ITEM_ID);
        public static VirtualCurrency OLD_PREMIUM_CURRENCY_BOUGHT = new VirtualCurrency("Old Gold_bought", "", PREMIUM_OLD_BOUGHT_CURRENCY_ITEM_ID);
        public static VirtualCurrency PREMIUM_CURRENCY_INTERNAL = new VirtualCurrency("Gold_internal", "", PREMIUM_CURRENCY_ITEM_ID_INTERNAL);

        public static VirtualCurrency COMMON_CURRENCY_INGAME = new VirtualCurrency("Dollars", "", COMMON_INGAME_CURRENCY_ITEM_ID);
        public static VirtualCurrency COMMON_CURRENCY_BOUGHT = new VirtualCurrency("Dollars_bought", "", COMMON_BOUGHT_CURRENCY_ITEM_ID);
        public static VirtualCurrency COMMON_CURRENCY_INTERNAL = new VirtualCurrency("Dollars_internal", "", COMMON_CURRENCY_ITEM_ID_INTERNAL);

        public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory("General", new List<string>());

        public StoreAssetsImpl(VirtualCurrencyPack[] currencyPacks, VirtualGood[] goods)
        {
            this.currencyPacks = currencyPacks;
            this.goods = goods;
        }

        /// <summary>
        /// Returns the constant 15, whatever packs or goods were passed in.
        /// </summary>
        public int GetVersion()
        {
            return 15;
        }

        /// <summary>
        /// All eight currencies are listed, including the two old premium ones, so their balances
        /// can still be read and reset during conversion.
        /// </summary>
        public VirtualCurrency[] GetCurrencies()
        {
            return new VirtualCurrency[]
            {
                PREMIUM_CURRENCY_INGAME,
                PREMIUM_CURRENCY_BOUGHT,
                PREMIUM_CURRENCY_INTERNAL,
                COMMON_CURRENCY_INGAME,
                COMMON_CURRENCY_BOUGHT,
                COMMON_CURRENCY_INTERNAL,
                OLD_PREMIUM_CURRENCY_BOUGHT,
                OLD_PREMIUM_CURRENCY_INGAME
            };
        }

        public VirtualGood[] GetGoods()
        {
            return goods;
        }

        public VirtualCurrencyPack[] GetCurrencyPacks()
        {
            return currencyPacks;
        }

        public VirtualCategory[] GetCategories()
        {
            return new[] { GENERAL_CATEGORY };
        }
    }

    /// <summary>
    /// Read once, in the first Awake. An entry of specialMoneyProducts only takes effect if the
    /// same object is also in products, because Awake checks membership while iterating products.
    /// </summary>
    [SerializeField] private List<MoneyPack> moneyPacks;
    [SerializeField] private List<ShopProduct> products;
    [SerializeField] private List<ShopProduct> specialMoneyProducts;

    public List<MoneyPack> MoneyPacks
    {
        get { return moneyPacks; }
    }

    public string serviceAddr_live;
    public string serviceAddr_test;

    public string serviceAddr
    {
        get { return serviceAddr_live; }
    }

    /// <summary>
    /// Keyed by market ID, currency type and amount, the same triple Awake joins into the pack's
    /// item ID. A later pack with an identical triple overwrites an earlier one.
    /// </summary>
    static private Dictionary<Tuple<string, Money.Type, ObscuredInt>, VirtualCurrencyPack> vCurrencyPacks = new Dictionary<Tuple<string, Money.Type, ObscuredInt>, VirtualCurrencyPack>();
    /// <summary>
    /// Holds pack IDs and both IDs of every product (the plain market ID and the "_unchecked" ID),
    /// each mapped to its Soomla item.
    /// </summary>
    static private Dictionary<string, PurchasableVirtualItem> vProducts = new Dictionary<string, PurchasableVirtualItem>();
    /// <summary>
    /// Maps pack IDs and "_unchecked" product IDs to uniqItemId. ConsumeInternal uses 0 when an ID
    /// is missing.
    /// </summary>
    static private Dictionary<string, int> product_2_uid = new Dictionary<string, int>();
    /// <summary>
    /// purchaseId2pack is keyed by the composed pack ID, while purchaseId2product is keyed by the
    /// plain market ID.
    /// </summary>
    static private Dictionary<string, MoneyPack> purchaseId2pack = new Dictionary<string, MoneyPack>();
    static private Dictionary<string, ShopProduct> purchaseId2product = new Dictionary<string, ShopProduct>();
    static public string ServiceAddr { get; private set; }

    /// <summary>
    /// Makes OnLoaded start the delayed purchase check at most once per process.
    /// </summary>
    static private bool fetched = false;

    /// <summary>
    /// Returns null when no pack with this market ID, currency type and amount was registered in
    /// Awake.
    /// </summary>
    static public VirtualCurrencyPack Get(MoneyPack pack)
    {
        VirtualCurrencyPack currencyPack = null;
        vCurrencyPacks.TryGetValue(Tuple.Create<string, Money.Type, ObscuredInt>(pack.productMarketId, pack.currencyType, pack.currencyAmount), out currencyPack);
        return currencyPack;
    }

    static public void OnLoaded()
    {
        if (!fetched)
        {
            fetched = true;
            StartDelayedCheck();
        }
    }

    /// <summary>
    /// Converts the market price from micros, e.g. MarketPriceMicros 1990000 gives 1.99f. When no
    /// market data exists it returns 0 and an empty currency code.
    /// </summary>
    static public float GetPriceByItemFloat(PurchasableVirtualItem item, out string currency)
    {
        var mi = GetMarketByItem(item);
        if (mi == null)
        {
            currency = string.Empty;
            return 0;
        }
        var price = mi.MarketPriceMicros / 1000000.0f;
        currency = mi.MarketCurrencyCode;
        return price;
    }

    static public MarketItem GetMarketByItem(PurchasableVirtualItem item)
    {
        if (item == null)
        {
            Debug.LogError("Item == null");
            return null;
        }
        // The item's own ID is tried first, then the ID with "_unchecked" appended. This lets a
        // plain product, which is priced in a virtual item, resolve to the market data of its
        // unchecked twin.
        var marketItem = GetPWM(item.ID);
        if (marketItem == null) marketItem = GetPWM(item.ID + checkSuffix);
        if (marketItem == null) return null;

        return marketItem.MarketItem;
    }

    /// <summary>
    /// Any exception from the lookup or from reading the purchase type is logged and turns into
    /// null. Null also comes back when the item is not sold through the market.
    /// </summary>
    private static PurchaseWithMarket GetPWM(string id)
    {
        try
        {
            var item = (PurchasableVirtualItem) StoreInfo.GetItemByItemId(id);
            return item.PurchaseType as PurchaseWithMarket;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return null;
    }

    static public string GetPriceByItem(PurchasableVirtualItem item)
    {
        var mi = GetMarketByItem(item);
        // Returns null when no market data exists; otherwise it returns Soomla's combined price
        // and currency string.
        if (mi == null) return null;

        var price = mi.MarketPriceAndCurrency;
        return price;
    }

    static public PurchasableVirtualItem findProduct(string productId)
    {
        PurchasableVirtualItem virtProduct;
        // Returns null for an unknown ID.
        vProducts.TryGetValue(productId, out virtProduct);
        return virtProduct;
    }

    static private List<string> productIds = new List<string>();
    public static IStoreAssets StoreAssets
    {
        get { return storeAssets; }
    }

    static private IStoreAssets storeAssets = null;

    /// <summary>
    /// PurchaseCheck component on this object. Awake reuses an existing one or adds one, and
    /// OnMarketPurchase calls it.
    /// </summary>
    static private PurchaseCheck checker = null;

    /// <summary>
    /// Tracks the background billing service, so that OnBankOpen and OnBankClose start and stop it
    /// at most once per pairing.
    /// </summary>
    static private bool iabStarted = false;

    /// <summary>
    /// Appended to a market ID to form the ID of the good sold for real money. ConsumeInternal
    /// strips it to find the plain good.
    /// </summary>
    static private string checkSuffix = "_unchecked";

    public static bool IsInited()
    {
        // Becomes true once the first Awake has built the assets.
        return storeAssets != null;
    }

    void Awake()
    {
        // Only the first instance runs the setup, because storeAssets is set before this block
        // ends. Later instances skip it and are not marked DontDestroyOnLoad.
        if (storeAssets == null)
        {
            DontDestroyOnLoad(gameObject);
            if (checker == null)
            {
                checker = GetComponent<PurchaseCheck>();
                if (checker == null)
                {
                    checker = gameObject.AddComponent<PurchaseCheck>();
                }
            }
            ServiceAddr = serviceAddr;

            // These three tables are emptied before they are refilled. All filling uses the
            // indexer, so a duplicate ID overwrites the earlier entry instead of throwing.
            purchaseId2pack.Clear();
            purchaseId2product.Clear();
            vProducts.Clear();

            var packs = new VirtualCurrencyPack[moneyPacks.Count];
            for (int i = 0; i < packs.Length; i++)
            {
                // The pack's item ID has the form marketId_type_amount. Several packs can
                // therefore share one market product while keeping distinct item IDs.
                string productId = string.Format("{0}_{1}_{2}", moneyPacks[i].productMarketId, moneyPacks[i].currencyType, moneyPacks[i].currencyAmount);
                purchaseId2pack[productId] = moneyPacks[i];
                // The pack grants currencyAmount of the currency named by CurrencyIdInternal and
                // is sold through the market ID, with defaultPrice as its price.
                packs[i] = new VirtualCurrencyPack(moneyPacks[i].packName, moneyPacks[i].description, productId, (int)moneyPacks[i].currencyAmount, moneyPacks[i].CurrencyIdInternal, new PurchaseWithMarket(moneyPacks[i].productMarketId, (double)moneyPacks[i].defaultPrice));
                productIds.Add(moneyPacks[i].productMarketId);
                vProducts[productId] = packs[i];
                product_2_uid[productId] = moneyPacks[i].uniqItemId;

                // Uses the same triple that Get builds, so Get(moneyPacks[i]) returns packs[i].
                var id = Tuple.Create<string, Money.Type, ObscuredInt>(moneyPacks[i].productMarketId, moneyPacks[i].currencyType, moneyPacks[i].currencyAmount);
                vCurrencyPacks[id] = packs[i];
            }

            var goods = new List<VirtualGood>();
            foreach (var product in products)
            {
                var productId = product.productMarketId;
                productIds.Add(productId);
                purchaseId2product[productId] = product;
                var id = productId + checkSuffix;

                // The real-money good: its ID is the market ID plus "_unchecked", and it is sold
                // through the market ID.
                var good = new SingleUseVG(product.packName, product.description, id, new PurchaseWithMarket(productId, (double)product.defaultPrice));
                goods.Add(good);
                vProducts[id] = good;
                product_2_uid[id] = product.uniqItemId;
                // The plain good: its ID is the market ID and it costs one unit of the unchecked
                // good. Buying it therefore spends what the market purchase delivered.
                var lote = new SingleUseVG(product.packName, product.description, productId, new PurchaseWithVirtualItem(id, 1));
                goods.Add(lote);
                vProducts[productId] = lote;

                // List.Contains compares ShopProduct objects, not market IDs.
                if (specialMoneyProducts.Contains(product))
                {
                    specialMoneyVirtProducts.Add(lote);
                }
            }


            storeAssets = new StoreAssetsImpl(packs, goods.ToArray());

            // The store is initialized with the current connection state and the device ID, and it
            // uses an AndroidStoreLoader.
            SoomlaStore.Initialize(JcConnectionHelper.IsConnected, storeAssets, Settings.DeviceId, null, new AndroidStoreLoader());

            // These handlers are subscribed only on the first Awake, so each event reaches them
            // once.
            SoomlaStore.OnAndroidPurchaseValidated += OnAndroidPurchaseValidated;
            SoomlaStore.OnItunesPurchaseValidated += OnItunesPurchaseValidated;
            SoomlaStore.OnAndroidPurchaseValidationRequired += OnAndroidPurchaseValidationRequired;
            StoreEvents.OnMarketPurchase += OnMarketPurchase;
            StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCanceled;
        }
    }

    /// <summary>
    /// Sends the Android purchase data to the server for validation. On any response it forces
    /// AndroidStoreLoader to recheck purchases, so a validated purchase can be picked up.
    /// </summary>
    private static void OnAndroidPurchaseValidationRequired(string textData, string orderId)
    {
        CoroutineStarter.StartCoroutine(WebGLStoreRequest.AndroidValidateRequest(SessionInfo.Instance.GetPlayerId().Uuid, textData, orderId, (result) =>
        {
            AndroidStoreLoader.ForcePurchaseCheck();
            Debug.Log("Response from server on purchase validation: " + result.EncryptResult);
        }));
    }

    /// <summary>
    /// After validation succeeds, the purchase is reported to the server. A failed or empty reply
    /// is only logged and is not retried.
    /// </summary>
    private static void OnAndroidPurchaseValidated(JcPurchaseValidationAndroidRequest request)
    {
        CoroutineStarter.StartCoroutine(LogStoreRequest.LogGooglePlayPurchaseRequest(
            SessionInfo.Instance.GetPlayerId().Uuid,
            request.productId,
            request.token,
            (result) =>
            {
                if (result == null || result.Result != LogPurchaseResult.SUCCESS)
                {
                    Debug.LogError("Can't send android purchase log to the server");
                }
            }));
    }

    /// <summary>
    /// iOS counterpart of the method above, sending the receipt data instead of a token.
    /// </summary>
    private static void OnItunesPurchaseValidated(JcPurchaseValidationItunesRequest request)
    {
        CoroutineStarter.StartCoroutine(LogStoreRequest.LogIOSPurchaseRequest(
            SessionInfo.Instance.GetPlayerId().Uuid,
            request.productId,
            request.receiptData,
            (result) =>
            {
                if (result == null || result.Result != LogPurchaseResult.SUCCESS)
                {
                    Debug.LogError("Can't send android purchase log to the server");
                }
            }));
    }

    /// <summary>
    /// Called when the bank screen opens. The flag makes repeated calls start the background
    /// billing service only once.
    /// </summary>
    static public void OnBankOpen()
    {
        if (!iabStarted)
        {
            iabStarted = true;
            SoomlaStore.StartIabServiceInBg();
        }
    }

    static public void OnBankClose()
    {
        if (iabStarted)
        {
            iabStarted = false;
            SoomlaStore.StopIabServiceInBg();
        }
    }

    void OnDestroy()
    {
        // Stops the billing service if this instance's destruction happens while it is running.
        OnBankClose();
    }

    public enum ErrorReason
    {
        Canceled, VerificationError, NetworkError, Last
    }

    public delegate void OnPurchaseError(string pductId, ErrorReason reason);

    public delegate void OnPurchaseGood(NetworkModel.VirtualGood vg);

    /// <summary>
    /// Keyed by the ID passed to Buy: a pack ID or an "_unchecked" good ID. _1 is the success
    /// callback and _2 the error callback. A new purchase of the same ID replaces the earlier pair,
    /// and entries are removed only by RemoveListener or ClearListeners.
    /// </summary>
    private static Dictionary<string, Tuple<OnPurchaseGood, OnPurchaseError>> actions =
        new Dictionary<string, Tuple<OnPurchaseGood, OnPurchaseError>>();

    /// <summary>
    /// Plain goods of products listed in specialMoneyProducts. Awake fills it, and
    /// StartDelayedCheck hands it to PurchaseCheck.DelayedCheck.
    /// </summary>
    static private List<PurchasableVirtualItem> specialMoneyVirtProducts = new List<PurchasableVirtualItem>();

    // return true if purchase started
    static public bool PurchaseVirtualGood(string id, string payload, OnPurchaseGood onPurchase, OnPurchaseError onError)
    {
        PurchasableVirtualItem product;
        // Accepts a pack ID, a plain product ID or an "_unchecked" ID. An unknown ID returns false
        // and no callback is ever called.
        if (!vProducts.TryGetValue(id, out product))
        {
            Debug.LogError("No such product " + id);
            return false;
        }

        return Purchase(product, payload, onPurchase, onError);
    }

    // return true if purchase started
    static public bool Purchase(PurchasableVirtualItem item, string payload, OnPurchaseGood onPurchase, OnPurchaseError onError)
    {
        // A plain product is never bought directly. It is swapped for its unchecked twin, so the
        // market purchase starts and the callbacks are stored under the unchecked ID. If the twin
        // is missing, the method returns false.
        if (item.PurchaseType is PurchaseWithVirtualItem)
        {
            var id = item.ID + checkSuffix;
            if (!vProducts.TryGetValue(id, out item))
            {
                Debug.LogError("No such uncheked product " + id);
                return false;
            }
        }
        // Callbacks are stored before Buy so that any event raised during the purchase can find
        // them.
        actions[item.ID] = Tuple.Create<OnPurchaseGood, OnPurchaseError>(onPurchase, onError);
        item.Buy(payload);
        return true;
    }

    public static void RemoveListener(OnPurchaseGood listener)
    {
        // Keys are collected first because removing from a Dictionary while enumerating it throws.
        // Only entries whose success callback equals the listener are removed.
        var keys2del = new List<string>();
        foreach (var action in actions)
        {
            if (action.Value._1 == listener) keys2del.Add(action.Key);
        }
        foreach (var key in keys2del) actions.Remove(key);
    }

    public static void ClearListeners()
    {
        actions.Clear();
    }

    /// <summary>
    /// Handler for completed market purchases. It logs a transaction to analytics only when the
    /// extras carry a non-empty orderId. Items sold through the market are then handed to
    /// PurchaseCheck, and currency packs also start polling the fund for the new balance.
    /// </summary>
    static public void OnMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
    {
        Debug.Log(string.Format("ShopDescription.OnMarketPurchase: payload {0}", payload));
        var purchaseType = item.PurchaseType as PurchaseWithMarket;
        foreach (var pair in extra)
        {
            Debug.LogWarning(string.Format("Extras {0} = {1}", pair.Key, pair.Value));
        }
        string orderId = string.Empty, storeName = string.Empty;
        // TryGetValue leaves orderId null when the key is absent, which the IsNullOrEmpty test
        // below catches.
        extra.TryGetValue("orderId", out orderId);
        storeName = "GooglePlay";
        if (!string.IsNullOrEmpty(orderId))
        {
            string currency;
            float price = GetPriceByItemFloat(item, out currency);
            GoogleAnalyticsEvents.LogTransaction(orderId, storeName, price, currency);
            GoogleAnalyticsEvents.LogItem(orderId, item.ID, item.ID, "money", price, 1L, currency);    
        }
        
        if (purchaseType != null)
        {
            Debug.Log("AfterPurchaseCheck: OnMarketPurchase");
            checker.AfterPurchaseCheck(item.ID, payload, extra);
            if (item as VirtualCurrencyPack != null)  
                Settings.Instance.StartCoroutine(ForcedMoneyUpdate());

        }
    }

    /// <summary>
    /// Delivers a purchase reported by the WebGL loader. A null result or a result with an error
    /// message is ignored without a callback.
    /// </summary>
    static public void OnNotGrabbedItemLoaded(SoomlaStoreWebGlLoaderResultBase<WebGlPurchasedItemInfo> result)
    {
        if (result == null)
        {
            return;
        }
        
        if (string.IsNullOrEmpty(result.ErrorMessage))
        {
            // The hash of the receipt string is stored in the profile to detect receipts already
            // delivered. Receipts whose createDate is below a fixed cutoff are rejected the same
            // way.
            var recPurchaseHash = result.Data.recept.GetHashCode();
            if (Settings.Instance.profile.ProgressEvents.PurchasedReceptHashList == null)
            {
                Settings.Instance.profile.ProgressEvents.PurchasedReceptHashList = new List<int>();
            }
            if (Settings.Instance.profile.ProgressEvents.PurchasedReceptHashList.Contains(recPurchaseHash) || result.Data.createDate < 1508976000000)//check date for 26.10.2017
            {
                Debug.Log("already added purchase!  " + result.Data.productId + " "+result.Data.recept);
                Debug.LogError("already added purchase!  " + result.Data.productId + " "+result.Data.recept);
                return;
            }

            Debug.Log("ShopDescription.OnNotGrabbedItemLoaded: save recept");
            // The hash is recorded before delivery, so a failure later in this method will not
            // lead to a second attempt for the same receipt.
            Settings.Instance.profile.ProgressEvents.PurchasedReceptHashList.Add(recPurchaseHash);
            // The item is found by market ID, so this is the unchecked good or a currency pack.
            // Give(1) credits it: one unit of the good, or the pack's amount of its currency.
            // ConsumeInternal then moves that into the plain good or the bought currency.
            var purchaseItem = StoreInfo.GetPurchasableItemWithProductId(result.Data.productId);

            var jsonObject = new WebGLCustomImpl.SoomlaStoreWebGlMessage() { itemId = purchaseItem.ID, payload = result.Data.payload };
            purchaseItem.Give(1);
            ConsumeInternal(result.Data.productId, result.Data.payload, purchaseItem);
        }
    }

    static private void SendError(string id, ErrorReason reason)
    {
        Tuple<OnPurchaseGood, OnPurchaseError> act;
        // The error callback is called if one is registered. The entry itself stays in actions.
        if (actions.TryGetValue(id, out act))
        {
            if (act._2 != null) act._2.Invoke(id, reason);
        }
    }

    static public void OnMarketPurchaseCanceled(PurchasableVirtualItem item)
    {
        // Only the error callback is notified; no success path runs for a canceled item.
        SendError(item.ID, ErrorReason.Canceled);
        
        GameEvents.Push
        (
            GameEvents.Event.АddMoneyPackFail,
            "Package", item != null ? item.Name : "unknown",
            "Reason", "canceled",
            "Transition", BankScreen.Transition
        );

        var props = new Dictionary<string, string>
        {
            {"Package", item != null ? item.Name : "unknown"},
            {"Reason", "canceled"},
            {"Transition", BankScreen.Transition},
        };
    }


    /// <summary>
    /// Waits in seconds between fund refreshes: 21 entries adding up to 48 seconds.
    /// </summary>
    static readonly float[] MoneyCheckTimes = new[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 2f, 2f, 2f, 2f, 2f, 5f, 3f, 5f, 5f, 5f, 5f};

    /// <summary>
    /// Snapshots the fund, then refreshes it after each wait. It stops early as soon as either the
    /// premium or the common amount differs from the snapshot, and otherwise ends after the last
    /// wait.
    /// </summary>
    static private IEnumerator ForcedMoneyUpdate()
    {
        Money fund = Settings.Instance.fund;
        for (int i = 0; i < MoneyCheckTimes.Length; ++i)
        {
            yield return new WaitForSeconds(MoneyCheckTimes[i]);
            Money uf = Settings.Instance.UpdateAndGetFund();
            if (uf.premium != fund.premium || uf.common != fund.common)
                break;
        }
    }

    /// <summary>
    /// Updates cumulative payment analytics and saves the profile. Pay_date is milliseconds since
    /// the Unix epoch in UTC. The First_pay fields are filled only while First_pay_date is still 0.
    /// A null product adds 0 to Pay_amount and records "Unknown".
    /// </summary>
    static private void SetupPaymentInfo(MoneyPack product)
    {
        var profile = Settings.Instance.profile;
        var payInfo = profile.Analytics.PaymentBase;
        payInfo.Pay_date = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        payInfo.Pay_number++;
        payInfo.Pay_amount += product != null ? product.defaultPrice : 0;
        if (payInfo.First_pay_date == 0)
        {
            payInfo.First_pay_date = payInfo.Pay_date;
            payInfo.First_pay_session = profile.ProgressEvents.Sessions;
            payInfo.First_pay_ingametime = (int)profile.ProgressEvents.IngameTime;
            payInfo.First_pay_screen = BankScreen.Transition != null ? BankScreen.Transition : "Unknown";
            payInfo.First_pay_product = product != null ? product.productMarketId : "Unknown";
        }
        Settings.Instance.SaveProfile();
    }


    /// <summary>
    /// Entry point for delivering a purchased item. The uid lookup, the advertising update and the
    /// Facebook transaction are best-effort, and any exception in them is swallowed so delivery
    /// still runs. Delivery then dispatches on the item type; an item that is neither a SingleUseVG
    /// nor a currency pack reaches the pack overload as null and fails there.
    /// </summary>
    static public bool ConsumeInternal(string purchase, string payload, PurchasableVirtualItem product)
    {
        var uid = 0;
        if (!product_2_uid.TryGetValue(product.ID, out uid))
        {
            Debug.LogError("Unable get uid for product " + product.ID);
        }

        try
        {
            AdvertisingInfo.UpdateInfo(uid);
        }
        catch (Exception e)
        {
        }

        try
        {
            var purchaseType = product.PurchaseType as PurchaseWithMarket;
            if (FacebookManager.instance != null && purchaseType != null && purchaseType.MarketItem != null)
            {
                string currency = string.Empty;
                float price = GetPriceByItemFloat(product, out currency);
                FacebookManager.instance.NotifyTransaction(purchaseType.MarketItem.ProductId, price, currency);
            }
        }
        catch (Exception e)
        {
        }

        var vgood = product as SingleUseVG;
        return vgood != null ? ConsumeInternal(purchase, payload, vgood) : ConsumeInternal(purchase, payload, product as VirtualCurrencyPack);
    }

    /// <summary>
    /// Example: "abc_unchecked" becomes "abc", the plain good. Buying that good spends one
    /// unchecked unit through its PurchaseWithVirtualItem price. The method returns false if the
    /// plain good is missing, is not a SingleUseVG, or Buy throws.
    /// </summary>
    static bool ConsumeInternal(string purchase, string payload, SingleUseVG vgood)
    {
        string virtualItemId = vgood.ID;
        string itemId = vgood.ID;
        if (vgood.ID.EndsWith(checkSuffix))
        {
            itemId = vgood.ID.Substring(0, vgood.ID.Length - checkSuffix.Length);
        }

        PurchasableVirtualItem vp = null;
        if (!vProducts.TryGetValue(itemId, out vp))
        {
            Debug.LogError("No such virtual product " + itemId);
            return false;
        }
        vgood = vp as SingleUseVG;
        if (vgood == null)
        {
            Debug.LogError("No such virtual good  " + itemId);
            return false;
        }
        try
        {
            vgood.Buy(payload);
        } catch (Exception e)
        {
            return false;
        }

        // This runs only after Buy has succeeded. The payload is appended to the profile's record
        // for the plain good, and the record is created on its first purchase.
        var profile = Settings.Instance.profile;
        profile.ProgressEvents.PurchaseNumber++;
        var goods = profile.ProgressEvents.VirtualGoods;
        NetworkModel.VirtualGood vg = null;
        if (!goods.TryGetValue(vgood.ID, out vg))
        {
            vg = new NetworkModel.VirtualGood(vgood.ID, new List<string>());
            goods[vgood.ID] = vg;
        }
        vg.Payloads.Add(payload);

        ShopProduct msg;
        // Analytics run only for products whose packEvent is not Last. The reported amount is the
        // common amount when it is positive, otherwise the premium amount.
        if (purchaseId2product.TryGetValue(itemId, out msg) && msg.packEvent != GameEvents.Event.Last)
        {
            var props = GetPurchaseEvent();
            GameEvents.Push(msg.packEvent, props, false);

            string currency;
            float price = GetPriceByItemFloat(msg.GetItem(), out currency);
            SaveSpendedMoneyForCurrentLevel(price);

            int amount = (int)(msg.common > 0 ? msg.common : msg.premium);
            var props2 = GetPurchaseEvenGS(amount, price);
            props2["af_revenue"] = price.ToString();
            props2["af_currency"] = currency;
            GSGroupGameEvents.LogEventRich(msg.packEvent.ToString(), props2);
            CheckFirstBuy(msg.packEvent.ToString());
        }

        Tuple<OnPurchaseGood, OnPurchaseError> act;
        // The callback is looked up by the original ID, which is the unchecked ID when the
        // purchase came through Purchase. If no callback is registered, one plain good is consumed
        // at once and its currency amounts are credited through ConsumeOne.
        if (actions.TryGetValue(virtualItemId, out act))
        {
            if (act._1 != null) act._1(vg);
        }
        else
        {
            var p = findProduct(vgood.ID);
            if (p != null) ConsumeOne(p);
            else Debug.LogError("Unknown shop product " + vgood.ID);
        }
        return true;
    }

    static public void OnFailPurchase(PurchasableVirtualItem product, ErrorReason reason)
    {
        // Only SingleUseVG failures reach the callers. Currency pack failures are not forwarded.
        var vgood = product as SingleUseVG;
        if (vgood != null)
        {
            SendError(vgood.ID, reason);
        }       
    }

    static bool ConsumeInternal(string purchase, string payload, VirtualCurrencyPack pack)
    {
        // A null pack means the item was not a currency pack, or the cast failed. Failure events
        // are logged to both analytics channels.
        if (pack == null)
        {
            GameEvents.Push
            (
                GameEvents.Event.АddMoneyPackFail,
                "Package", "unknown",
                "Reason", "invalid_entry"
            );

            Debug.LogError("Store: Unable consume " + purchase + " purchase, no corresponding currency pack");

            GSGroupGameEvents.LogEventRich(GameEvents.Event.АddMoneyPackFail.ToString(), new Dictionary<string, string>
            {
                {"Package", "unknown"},
                {"Reason", "invalid_entry"}
            });
            return false;
        }

        // inform 
        try
        {
            // The success callback gets null because a pack has no VirtualGood. It runs before the
            // currency is moved, and any exception it throws is logged without stopping delivery.
            Tuple<OnPurchaseGood, OnPurchaseError> act;
            if (actions.TryGetValue(pack.ID, out act))
            {
                if (act._1 != null) act._1(null);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        var profile = Settings.Instance.profile;
        // The counter is incremented before analytics, so GetPurchaseEvent and CheckFirstBuy see a
        // count that includes this purchase.
        profile.ProgressEvents.PurchaseNumber++;

        var purchaseNumber = profile.ProgressEvents.PurchaseNumber;

        MoneyPack msg;
        if (purchaseId2pack.TryGetValue(pack.ID, out msg))
        {
            var props = GetPurchaseEvent();

            // Pack offers apply only while GasOffer is enabled. GasRefill refills gas, and
            // AdditionalGas adds a slot and saves the profile.
            if (Settings.Instance.GasOffer)
                for (int i = 0; i < msg.offers.Count; ++i)
                {
                    switch (msg.offers[i])
                    {
                        case MoneyPack.Offer.GasRefill:
                            InfoCarData.instance.gasData.RefillGas();
                            break;
                        case MoneyPack.Offer.AdditionalGas:
                            profile.Inventory.AdditionalGasSlots++;
                            Settings.Instance.SaveProfile();
                            break;
                    }
                }

            string currency;
            float price = GetPriceByItemFloat(msg.GetItem(), out currency);
            SaveSpendedMoneyForCurrentLevel(price);
            var gsProps = GetPurchaseEvenGS((int)msg.currencyAmount, price);
            gsProps["af_revenue"] = price.ToString();
            gsProps["af_currency"] = currency;
            GameEvents.Push(msg.packEvent, props, false);
            GSGroupGameEvents.LogEventRich(msg.packEvent.ToString(), gsProps);

            CheckFirstBuy(msg.packEvent.ToString());
            // An event other than Last means one of the two unique events may still be pushed. For
            // that push the first property, PurchaseNumber, is swapped for the package name and
            // then restored.
            var e2p = GameEvents.CanPushUniq(GameEvents.Event.AddMoneyPack_1T, GameEvents.Event.AddMoneyPack_2T);
            if (e2p != GameEvents.Event.Last)
            {
                var tt = props[0];
                props[0] = Tuple.Create("Package", msg.packName);
                GameEvents.Push(e2p, props, false);

                props[0] = tt;
            }

            // The group event gets the pack name in front of the common properties.
            props.Insert(0, Tuple.Create("Pack", msg.packName));
            GameEvents.Push(msg.packGroupEvent, props, false);
        }
        else
        {
            Debug.Log("Unbale to find pack description, packId " + pack.ID);
        }
        // This runs even when no pack description was found. In that case msg is null and
        // SetupPaymentInfo records a price of 0.
        SetupPaymentInfo(msg);

        var curGood = (VirtualCurrency)StoreInfo.GetItemByItemId(pack.CurrencyItemId);
        // The internal currency must already hold at least the pack amount, which the earlier Give
        // credited. A failure here comes after the callback and the analytics have already run.
        if (curGood.GetBalance() < pack.CurrencyAmount || pack.CurrencyAmount < 0)
        {
            Debug.LogError("Store: Unable consume " + purchase + " purchase, invalid pack amount.");
            return false;
        }

        string boughtCurrencyId = null;
        // Only the two internal currencies map to a bought currency. The amount is taken from the
        // internal one without notification and given to the bought one with notification.
        if (pack.CurrencyItemId == COMMON_CURRENCY_ITEM_ID_INTERNAL)
        {
            boughtCurrencyId = COMMON_BOUGHT_CURRENCY_ITEM_ID;
            Money.OnCommonPurchase(pack.CurrencyAmount);
        }
        else if (pack.CurrencyItemId == PREMIUM_CURRENCY_ITEM_ID_INTERNAL)
        {
            boughtCurrencyId = PREMIUM_BOUGHT_CURRENCY_ITEM_ID;
            Money.OnPremiumPurchase(pack.CurrencyAmount);
        }

        if (boughtCurrencyId == null)
        {
            Debug.LogError("Store: Unable consume " + purchase + " purchase, invalid currency.");
            return false;
        }
        VirtualCurrency bought = (VirtualCurrency)StoreInfo.GetItemByItemId(boughtCurrencyId);

        curGood.Take(pack.CurrencyAmount, false);
        bought.Give(pack.CurrencyAmount, true);

        return true;
    }

    /// <summary>
    /// Adds the price to the stats of the last available story level on the highest available map,
    /// waiting frame by frame until ScreenController exists.
    /// </summary>
    static void SaveSpendedMoneyForCurrentLevel(float price)
    {
        CoroutineStarter.StartCoroutine(SaveSpendedMoneyForCurrentLevelCoroutine(price));
    }

    static IEnumerator SaveSpendedMoneyForCurrentLevelCoroutine(float price)
    {
        while (ScreenController.instance == null)
        {
            yield return null;
        }
        var mapScreen = ScreenController.instance.GetScreen<MapScreen>(true);
        MapLevelSelector maxMapePage = mapScreen.mapSelector.maps[mapScreen.mapSelector.maxAvailableMap];
        MapPin careerPin = maxMapePage.GetPinByMode(MapPin.GameMode.Story);
        LevelsSequence careerLevelSequence = careerPin.levels;
        string levelName = careerLevelSequence.LastAvailableLevel()
            .name;
        Dictionary<string, NetworkModel.LevelStats> statData = Settings.Instance.profile.Stats;
        NetworkModel.LevelStats savedStats;
        if (statData.ContainsKey(levelName))
        {
            savedStats = statData[levelName];
        }
        else
        {
            savedStats = new NetworkModel.LevelStats();
            savedStats.LevelName = levelName;
            statData.Add(levelName, savedStats);
        }
        savedStats.MoneySpended += price;
        Settings.Instance.SaveProfile();
    }

    /// <summary>
    /// Property order matters because the pack overload replaces index 0. Race numbers are 1-based:
    /// chapter 2 with progress index 4 gives "2_5".
    /// </summary>
    static List<Tuple<string, string>> GetPurchaseEvent()
    {
        int purchaseNumber = Settings.Instance.profile.ProgressEvents.PurchaseNumber;
        int storyRaceIndex = Career.CurrentProgressI(LevelsSequence.RaceEventMode.Story);
        int divisionRaceIndex = Career.CurrentProgressI(LevelsSequence.RaceEventMode.Division);
        return new List<Tuple<string, string>>() { Tuple.Create("PurchaseNumber", purchaseNumber.ToString()),
                                                   Tuple.Create("Lvl", Fame.instance.level.ToString()),
                                                   Tuple.Create("StoryRace", string.Format("{0}_{1}", Career.currentChapter, storyRaceIndex + 1)),
                                                   Tuple.Create("DivisionRace", string.Format("{0}_{1}", Career.currentChapter, divisionRaceIndex + 1)),
                                                   Tuple.Create("Transition", BankScreen.Transition)
                                                  };
    }

    /// <summary>
    /// The type is always "rub". Amount and price are formatted with the current culture's
    /// ToString.
    /// </summary>
    static Dictionary<string, string> GetPurchaseEvenGS(int amount, float price)
    {
        return new Dictionary<string, string>
        {
            {"type", "rub"},
            {"amount", amount.ToString()},
            {"priceRub", price.ToString()},
        };
    }

    /// <summary>
    /// Acts only on plain product IDs with a positive balance: it takes one unit and credits the
    /// product's common and premium amounts. A zero balance or an unknown ID does nothing.
    /// </summary>
    static public void ConsumeOne(PurchasableVirtualItem item)
    {
        ShopProduct product;
        if (purchaseId2product.TryGetValue(item.ID, out product))
        {
            if (item.GetBalance() > 0)
            {
                item.Take(1);
                OnPurchase((int)product.common, (int)product.premium);
            }
        }
    }

    /// <summary>
    /// Each amount is added to its bought currency and to Money's purchase tracking only when it is
    /// positive.
    /// </summary>
    static void OnPurchase(int common, int premium)
    {
        if (premium > 0)
        {
            Money.OnPremiumPurchase(premium);
            var pId = PREMIUM_BOUGHT_CURRENCY_ITEM_ID;
            var pCur = (VirtualCurrency)StoreInfo.GetItemByItemId(pId);
            pCur.Give(premium, true);
        }

        if (common > 0)
        {
            Money.OnCommonPurchase(common);
            var cId = COMMON_BOUGHT_CURRENCY_ITEM_ID;
            var cCur = (VirtualCurrency)StoreInfo.GetItemByItemId(cId);
            cCur.Give(common, true);
        }
    }

    /// <summary>
    /// Credits ten times the old balance to the new currency, then zeroes the old one; for example,
    /// 3 old units give 30 new. A second call credits nothing, because the old balance is already
    /// 0.
    /// </summary>
    static public void ConvertObsoleteCurrencies(string currency, string obsolete_currency)
    {
        var curGood = (VirtualCurrency)StoreInfo.GetItemByItemId(currency);
        var oldGood = (VirtualCurrency)StoreInfo.GetItemByItemId(obsolete_currency);
        Debug.Log(string.Format("convertig currencies {0} to {1}, balance {2}", obsolete_currency, currency, oldGood.GetBalance()));
        curGood.Give(oldGood.GetBalance() * 10, false);
        oldGood.ResetBalance(0, false);
    }

    static public void ClearCurrency(string obsolete_currency)
    {
        // Zeroes the balance without crediting any other currency.
        var oldGood = (VirtualCurrency)StoreInfo.GetItemByItemId(obsolete_currency);
        oldGood.ResetBalance(0, false);
    }

    /// <summary>
    /// Converts only the two premium pairs; the common currency has no old counterpart.
    /// </summary>
    static public void ConvertObsoleteCurrencies()
    {
        ConvertObsoleteCurrencies(PREMIUM_INGAME_CURRENCY_ITEM_ID, PREMIUM_OLD_INGAME_CURRENCY_ITEM_ID);
        ConvertObsoleteCurrencies(PREMIUM_BOUGHT_CURRENCY_ITEM_ID, PREMIUM_OLD_BOUGHT_CURRENCY_ITEM_ID);
    }

    static public void ClearObsoleteCurrencies()
    {
        ClearCurrency(PREMIUM_OLD_INGAME_CURRENCY_ITEM_ID);
        ClearCurrency(PREMIUM_OLD_BOUGHT_CURRENCY_ITEM_ID);
    }

    static public void StartDelayedCheck()
    {
        // Passes specialMoneyVirtProducts, which is empty until the first Awake has filled it.
        Settings.Instance.StartCoroutine(PurchaseCheck.DelayedCheck(specialMoneyVirtProducts));
    }

    private static void CheckFirstBuy(string packName)
    {
        // Because the counter was already incremented for this purchase, the event fires only on
        // the purchase that brings it to exactly 1.
        int purchaseCount = Settings.Instance.profile.ProgressEvents.PurchaseNumber;
        if (purchaseCount != 1)
        {
            return;
        }

        Dictionary<string, string> props = new Dictionary<string, string>();
        int storyRaceIndex = Career.CurrentProgressI(LevelsSequence.RaceEventMode.Story);
        string campaign = string.Format("{0}_{1}", Career.currentChapter, storyRaceIndex + 1);

        props["packName"] = packName;
        props["campaign"] = campaign;
        props["lastRaceType"] = Settings.Instance.profile.GetInfo("LastRaceType");

        GSGroupGameEvents.LogEventRich("FirstRealMoneyBuy", props);
    }
}
