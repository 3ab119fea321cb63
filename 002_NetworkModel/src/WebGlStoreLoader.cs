/*
 * Implements the WebGL store loader with WebGLStoreRequest coroutines, all started through
 * CoroutineStarter and aimed at the address in WebGlServerSettings. An endless loop fetches the
 * player's waiting purchases, reports each successful one through a callback, confirms receipt,
 * then sleeps for the seconds configured for CurrentCircleUpdateDelay. SetDelay changes that
 * delay; switching to Fast also starts a timer coroutine that switches back to Normal after
 * ForceUpdateLengthSeconds. Other one-shot coroutines fetch a purchase URL or the market item
 * list. OpenUrl asks the player to confirm before opening a payment page.
 */
using com.cyrevex.dragracing.protocol.store;
using Soomla.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class WebGlStoreLoader : IStoreWebGlLoader
{
    /// <summary>
    /// Set by the constructor, so it refers to the most recently constructed loader.
    /// </summary>
    public static IStoreWebGlLoader Instance { get; private set; }

    public SoomlaStoreWebGlLoaderCircleUpdateDelay CurrentCircleUpdateDelay { get; private set; }
    const string UnknownErrorMsg = "unknown error";
    private WebGlStoreSleep _webGlStoreSleep;

    /// <summary>
    /// Deadline checked each frame by ReturnToLongDelayAfterTimOut; it is set only when switching
    /// to Fast.
    /// </summary>
    private DateTime _dateTimeToReturnCircleLongDelay;
    /// <summary>
    /// Handle of the pending return-to-Normal timer, kept so a new switch to Fast replaces it
    /// rather than running two timers.
    /// </summary>
    Coroutine _returnToLongDelayAfterTimeOutRoutine;

    private string _serverAddr
    {
        get { return WebGlServerSettings.Instance.ServerAddr; }
    }

    public WebGlStoreLoader(SoomlaStoreWebGlLoaderCircleUpdateDelay updateDelay = SoomlaStoreWebGlLoaderCircleUpdateDelay.Normal)
    {
        Instance = this;
        CurrentCircleUpdateDelay = updateDelay;
    }

    public void GetStoreUrl(string productId, string payload, Action<SoomlaStoreWebGlLoaderResultBase<string>> onResult) {
        CoroutineStarter.StartCoroutine(GetStoreUrlAsync(productId, payload, onResult));
    }

    /// <summary>
    /// Returns early when the delay is unchanged, so SetDelay(Fast) while already Fast does not
    /// extend the deadline. Example: with ForceUpdateLengthSeconds 30, SetDelay(Fast) at time t
    /// sets the deadline to t+30. A repeat call at t+10 is ignored, and Normal returns at t+30.
    /// </summary>
    public void SetDelay(SoomlaStoreWebGlLoaderCircleUpdateDelay updateDelay)
    {
        if (CurrentCircleUpdateDelay == updateDelay)
        {
            return;
        }

        CurrentCircleUpdateDelay = updateDelay;

        if(updateDelay == SoomlaStoreWebGlLoaderCircleUpdateDelay.Fast)
        {
            _dateTimeToReturnCircleLongDelay = DateTime.Now + TimeSpan.FromSeconds(WebGlServerSettings.Instance.ForceUpdateLengthSeconds);
            if(_returnToLongDelayAfterTimeOutRoutine != null)
            {
                CoroutineStarter.StopCoroutine(_returnToLongDelayAfterTimeOutRoutine);
            }
            _returnToLongDelayAfterTimeOutRoutine = CoroutineStarter.StartCoroutine(ReturnToLongDelayAfterTimOut());
        }


        // The running sleep is stopped on every change; the polling loop builds its next sleep
        // from CurrentCircleUpdateDelay, so the new delay applies from that sleep on.
        if(_webGlStoreSleep != null)
        {
            _webGlStoreSleep.Stop();
        }
    }

    public void StartCycleLoadingNotGrabbedItems(Action<SoomlaStoreWebGlLoaderResultBase<WebGlPurchasedItemInfo>> onResult)
    {
        CoroutineStarter.StartCoroutine(CycleLoadingNotGrabbedItemsAsync(onResult));
    }

    /// <summary>
    /// Has no exit of its own; it runs until its coroutine is stopped.
    /// </summary>
    IEnumerator CycleLoadingNotGrabbedItemsAsync(Action<SoomlaStoreWebGlLoaderResultBase<WebGlPurchasedItemInfo>> onResult)
    {
        while (true)
        {
            // Waits in half-second steps only while both conditions hold; a non-empty UUID or a
            // true allowPush is enough to proceed.
            while (string.IsNullOrEmpty(JcConnectionHelper.JcUUID) && !GSGroupSaveUploader.allowPush)
            {
                yield return new WaitForSeconds(0.5f);
            }
            
            bool isItemsJustGrabbed = false;
            // A null response or a non-success status produces no callback and no confirmation in
            // this cycle.
            yield return WebGLStoreRequest.GetWebGlWaitedPurchasesRequest(_serverAddr, JcConnectionHelper.JcUUID, (WebGlStoreGetWaitedPurchasesResponse response) => 
            {
                if(response == null)
                {
                    return;
                }

                if (response.Status == WebGlStoreStatus.SUCCESS)
                {
                    foreach (var purchasedItem in response.ItemsStoreInfoList)
                    {
                        // Items whose own status is not success are skipped, so one failed item
                        // does not block the rest.
                        if (purchasedItem.Status != WebGlStoreStatus.SUCCESS)
                            continue;

                        WebGlPurchasedItemInfo pInfo = new WebGlPurchasedItemInfo();
                        pInfo.productId = purchasedItem.ItemStoreInfo.ItemStoreId;
                        pInfo.payload = purchasedItem.Payload;
                        pInfo.recept = purchasedItem.ItemStoreInfo.Receipt;
                        pInfo.createDate = purchasedItem.ItemStoreInfo.CreateDate;

                        // onResult is called once per successful item, synchronously inside the
                        // response callback.
                        onResult(new SoomlaStoreWebGlLoaderResultBase<WebGlPurchasedItemInfo>()
                        {
                            Data = pInfo,
                            ErrorMessage = null
                        });

                        isItemsJustGrabbed = true;
                    }   
                }
            });

            // Confirmation is sent only when this cycle reported at least one item, and its
            // response is ignored.
            if(isItemsJustGrabbed)
            {
                yield return WebGLStoreRequest.ConfirmPurchasesReceivingRequest(_serverAddr, JcConnectionHelper.JcUUID, (WebGlStoreConfirmPurchasesReceivingResponse response) => { });
                isItemsJustGrabbed = false;
            }

            // Each cycle creates a new sleep from the current delay type and stores it so SetDelay
            // can stop it. GetDelaySecondsByDelayType throws if the type has no configured entry.
            _webGlStoreSleep = new WebGlStoreSleep(WebGlServerSettings.Instance.GetDelaySecondsByDelayType(CurrentCircleUpdateDelay));
            yield return _webGlStoreSleep;
        }
    }

    /// <summary>
    /// Maps the response to a result: "unknown error" when it is null, the status name when it is
    /// not success, otherwise the purchase URL with a null error.
    /// </summary>
    IEnumerator GetStoreUrlAsync(string productId, string payload, Action<SoomlaStoreWebGlLoaderResultBase<string>> onResult)
    {
        yield return WebGLStoreRequest.GetWebGlPurchaseUrlRequest(_serverAddr, JcConnectionHelper.JcUUID, productId, payload, (WebGlStoreGetPurchaseUrlResponse response) => 
        {
            if (response == null)
            {
                onResult(new SoomlaStoreWebGlLoaderResultBase<string>()
                {
                    Data = null,
                    ErrorMessage = UnknownErrorMsg
                });
                return;
            }

            if (response.Status != WebGlStoreStatus.SUCCESS)
            {
                onResult(new SoomlaStoreWebGlLoaderResultBase<string>()
                {   
                    Data = null,
                    ErrorMessage = response.Status.ToString()
                });
            }
            else
            {
                onResult(new SoomlaStoreWebGlLoaderResultBase<string>()
                {
                    Data = response.PurchaseUrl,
                    ErrorMessage = null
                });
            }
        });
    }

    /// <summary>
    /// Checks the clock every frame rather than waiting a fixed time. SetDelay(Normal) also stops
    /// the current sleep, so the Normal delay takes effect from the next cycle.
    /// </summary>
    private IEnumerator ReturnToLongDelayAfterTimOut()
    {
        while (DateTime.Now < _dateTimeToReturnCircleLongDelay)
        {
            yield return null;
        }

        SetDelay(SoomlaStoreWebGlLoaderCircleUpdateDelay.Normal);
        // Cleared after the switch so a later SetDelay(Fast) does not try to stop this finished
        // coroutine.
        _returnToLongDelayAfterTimeOutRoutine = null;
    }

    public void RefreshMarketItemsDeatils(Action<IEnumerable<MarketItem>> onResult)
    {
        CoroutineStarter.StartCoroutine(RefreshMarketItemsDeatilsAsync(onResult));
    }

    IEnumerator RefreshMarketItemsDeatilsAsync(Action<IEnumerable<MarketItem>> onResult)
    {
        yield return WebGLStoreRequest.GetWebGlMarketItemListRequest(_serverAddr, (WebGlStoreMarketGetItemListResponse result) => 
        {
            // A null or failed response gives onResult null, not an empty list, so callers must
            // handle both.
            if (result == null || result.Status != WebGlStoreStatus.SUCCESS)
            {
                onResult.SafetyInvoke(null);
                return;
            }

            List<MarketItem> marketItems = new List<MarketItem>();
            foreach (var marketItem in result.MarketItemList)
            {
                MarketItem mItem = new MarketItem(marketItem.ProductId, marketItem.Price);
                mItem.MarketCurrencyCode = marketItem.MarketCurrencyCode;
                // Regex.Unescape turns escape sequences in the server text, such as backslash-n or
                // backslash-u code points, into the actual characters.
                mItem.MarketDescription = Regex.Unescape(marketItem.MarketDescription);
                mItem.MarketPriceAndCurrency = Regex.Unescape(marketItem.MarketPriceAndCurrency);
                mItem.MarketPriceMicros = marketItem.MarketPriceMicros;
                mItem.MarketTitle = Regex.Unescape(marketItem.MarketTitle);

                marketItems.Add(mItem);
            }

            onResult.SafetyInvoke(marketItems);
        });
    }
    
    /// <summary>
    /// Declining the popup cancels pending purchases through OfferManager. Confirming opens the URL
    /// in a new tab with the entered email added as customerContact.
    /// </summary>
    public void OpenUrl(string url)
    {
        ConfirmPayScreen paydConfirmPopup = ScreenController.instance.PushPopup<ConfirmPayScreen>();
        paydConfirmPopup.OnResult = (result) =>
        {
            if (!result.ConfirmResult)
            {
                OfferManager.instance.CancelPurchases();
            }
            else
            {
                // Uses & when the URL already has a query string: pay?id=1 becomes
                // pay?id=1&customerContact=email, while pay becomes pay?customerContact=email.
                Urlnative.OpenUrlNative.OpenUrlNativeInNewTab(url + (url.Contains("?") ? "&" : "?") + "customerContact=" + result.Email);
                // The handler is detached only on confirm; after a decline it stays on the popup.
                paydConfirmPopup.OnResult = null;
            }
        };
    }
}
