// Stand-in for the Soomla store item model (Soomla.Store virtual items, purchase types, market items):
// balances are kept for real in KeyValueStorage, as the store does; a market purchase goes through the
// billing stand-in in SoomlaStore, which answers unpaid.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    public class VirtualItemNotFoundException : Exception
    {
        public VirtualItemNotFoundException(string lookupBy, string value) : base($"Virtual item not found ({lookupBy}: {value})") { }
    }

    public class InsufficientFundsException : Exception
    {
        public InsufficientFundsException(string itemId) : base("Not enough balance of " + itemId) { }
    }

    public abstract class VirtualItem
    {
        public string Name;
        public string ID;

        /// <summary>
        /// The description argument is dropped in this stub, whereas Soomla stores it on the item
        /// as Description.
        /// </summary>
        protected VirtualItem(string name, string description, string itemId) { Name = name; ID = itemId; }

        string BalanceKey => "soomla.store.balance." + ID;

        public virtual int GetBalance() => int.TryParse(KeyValueStorage.GetValue(BalanceKey), out var b) ? b : 0;

        /// <summary>
        /// The notify flag is ignored in this stub, so no balance-changed event is raised, whereas
        /// Soomla raises one when notify is true.
        /// </summary>
        public virtual int ResetBalance(int balance, bool notify = true)
        {
            KeyValueStorage.SetValue(BalanceKey, balance.ToString());
            return balance;
        }

        public virtual int Give(int amount, bool notify = true) => ResetBalance(GetBalance() + amount, notify);

        public virtual int Take(int amount, bool notify = true) => ResetBalance(Math.Max(0, GetBalance() - amount), notify);
    }

    public abstract class PurchaseType
    {
        internal abstract void Buy(PurchasableVirtualItem item, string payload);
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId) { PurchaseType = purchaseType; }

        public void Buy(string payload) => PurchaseType.Buy(this, payload);
    }

    public class MarketItem
    {
        public string ProductId;
        public string MarketPriceAndCurrency;
        public string MarketTitle;
        public string MarketDescription;
        public string MarketCurrencyCode = "";          // empty until the market reports one (it never does here)
        public long MarketPriceMicros;

        public MarketItem(string productId, double price)
        {
            ProductId = productId;
            MarketPriceMicros = (long)Math.Round(price * 1000000);
            MarketPriceAndCurrency = price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem(productId, price); }

        internal override void Buy(PurchasableVirtualItem item, string payload) => SoomlaStore.BuyMarketItem(item, MarketItem.ProductId, payload);
    }

    public class PurchaseWithVirtualItem : PurchaseType
    {
        internal string TargetItemId;
        internal int Amount;

        public PurchaseWithVirtualItem(string targetItemId, int amount) { TargetItemId = targetItemId; Amount = amount; }

        /// <summary>
        /// This stub raises no purchase events and never uses the payload, whereas Soomla reports
        /// the purchase starting and finishing and passes the payload along.
        /// </summary>
        internal override void Buy(PurchasableVirtualItem item, string payload)
        {
            var target = StoreInfo.GetItemByItemId(TargetItemId);
            if (target.GetBalance() < Amount) throw new InsufficientFundsException(TargetItemId);
            target.Take(Amount);
            item.Give(1);
        }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    /// <summary>A pack has no balance of its own: giving it credits its amount to its currency.</summary>
    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId; }

        VirtualItem Currency => StoreInfo.GetItemByItemId(CurrencyItemId);
        public override int GetBalance() => 0;
        public override int ResetBalance(int balance, bool notify = true) => 0;
        public override int Give(int amount, bool notify = true) => Currency.Give(amount * CurrencyAmount, notify);
        public override int Take(int amount, bool notify = true) => Currency.Take(amount * CurrencyAmount, notify);
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class SingleUseVG : VirtualGood
    {
        public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory
    {
        /// <summary>
        /// Both arguments are dropped, so a category in this stub keeps neither its name nor its
        /// good IDs, unlike Soomla's VirtualCategory, which holds both.
        /// </summary>
        public VirtualCategory(string name, List<string> goodItemIds) { }
    }

    public interface IStoreAssets
    {
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
    }

    /// <summary>The store's catalogue, filled from the assets given to SoomlaStore.Initialize.</summary>
    public static class StoreInfo
    {
        static readonly Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();
        static readonly Dictionary<string, PurchasableVirtualItem> byProductId = new Dictionary<string, PurchasableVirtualItem>();

        internal static void SetStoreAssets(IStoreAssets assets)
        {
            items.Clear();
            byProductId.Clear();
            foreach (var c in assets.GetCurrencies() ?? new VirtualCurrency[0]) items[c.ID] = c;
            foreach (var p in assets.GetCurrencyPacks() ?? new VirtualCurrencyPack[0]) Add(p);
            foreach (var g in assets.GetGoods() ?? new VirtualGood[0]) Add(g);
        }

        static void Add(PurchasableVirtualItem item)
        {
            items[item.ID] = item;
            if (item.PurchaseType is PurchaseWithMarket pwm) byProductId[pwm.MarketItem.ProductId] = item;
        }

        public static VirtualItem GetItemByItemId(string itemId) =>
            itemId != null && items.TryGetValue(itemId, out var item) ? item : throw new VirtualItemNotFoundException("ItemId", itemId);

        public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId) =>
            productId != null && byProductId.TryGetValue(productId, out var item) ? item : throw new VirtualItemNotFoundException("ProductId", productId);
    }
}
