// Stand-in for the game's store server (StoreService, also the store log): nothing is ever paid here, as the billing
// stand-in answers: a purchase validation answers unpaid, the player has no paid purchases, the WebGL store's payment
// page (served by the stand-in's HTTP address, for the product and player asked) takes no payment and the store lists
// no items; logged purchases are kept in the store log.
using System;
using System.Collections.Generic;
using System.Net;
using com.cyrevex.dragracing.protocol.store;
using Thrift;
using Thrift.Protocol;

namespace GameServers;

/// <summary>
/// Answers store calls in Thrift's JSON protocol with fixed results: Android validation gives
/// "unpaid", other validations and purchase lists come back empty, and each purchase-log call adds
/// its request to an in-memory list while Service.Serve holds the Server.State lock. The purchase
/// URL points at this process's /pay page, where Page logs the request and returns HTML with the
/// product and player encoded.
/// </summary>
public static class Store
{
    static readonly List<TBase> purchaseLog = new List<TBase>();

    public static readonly Service Service = new Service("store", t => new TJSONProtocol(t))
        .On((StoreService.getWebGlPurchaseUrl_args a) => new StoreService.getWebGlPurchaseUrl_result
        {
            Success = new WebGlStoreGetPurchaseUrlResponse
            {
                Status = WebGlStoreStatus.SUCCESS, PurchaseUrl = Server.HttpAddress + "/pay?product=" + Uri.EscapeDataString(a.Request.ItemStoreId) + "&player=" + Uri.EscapeDataString(a.Request.UserUUID)
            }
        })
        .On((StoreService.getWebGlWaitedPurchases_args a) => new StoreService.getWebGlWaitedPurchases_result
        {
            Success = new WebGlStoreGetWaitedPurchasesResponse { Status = WebGlStoreStatus.SUCCESS, ItemsStoreInfoList = new List<WebGlStorePurchasedItem>() }
        })
        .On((StoreService.getWebGlAllPurchases_args a) => new StoreService.getWebGlAllPurchases_result { Success = new WebGlStoreGetAllPurchasesResponse() })
        .On((StoreService.getWebGlMarketItemList_args a) => new StoreService.getWebGlMarketItemList_result
        {
            Success = new WebGlStoreMarketGetItemListResponse { Status = WebGlStoreStatus.SUCCESS, MarketItemList = new List<WebGlStoreMarketItem>() }
        })
        .On((StoreService.confirmPurchasesReceiving_args a) => new StoreService.confirmPurchasesReceiving_result { Success = new WebGlStoreConfirmPurchasesReceivingResponse() })
        .On((StoreService.androidValidate_args a) => new StoreService.androidValidate_result { Success = new AndroidValidateResponse { EncryptResult = "unpaid" } })
        .On((StoreService.iosValidate_args a) => new StoreService.iosValidate_result { Success = new IosValidateResponse() })
        .On((StoreService.storeGetAllPurchases_args a) => new StoreService.storeGetAllPurchases_result
        {
            Success = new StoreGetAllPurchasesResponse { Status = StoreStatus.SUCCESS, ItemsStoreInfoList = new List<StorePurchasedItem>() }
        })
        .On((StoreService.logGooglePlayPurchase_args a) => new StoreService.logGooglePlayPurchase_result { Success = new LogGooglePlayPurchaseResponse { Result = Logged(a.Request) } })
        .On((StoreService.logIOSPurchase_args a) => new StoreService.logIOSPurchase_result { Success = new LogIOSPurchaseResponse { Result = Logged(a.Request) } })
        .On((StoreService.logGameKitPurchase_args a) => new StoreService.logGameKitPurchase_result { Success = new LogGameKitPurchaseResponse { Result = Logged(a.Request) } });

    public static string Page(string product, string player)
    {
        Server.Write("store", "page", product + " " + player + " -> no payment");
        return "<html><body><h1>" + WebUtility.HtmlEncode(product) + "</h1><p>For player " + WebUtility.HtmlEncode(player)
            + ". No payment is taken here: nothing is paid.</p></body></html>";
    }

    static LogPurchaseResult Logged(TBase purchase)
    {
        purchaseLog.Add(purchase);
        return LogPurchaseResult.SUCCESS;
    }
}
