/*
 * Polls the purchase server on a coroutine that never ends and passes each successful purchase to
 * ShopDescription.OnNotGrabbedItemLoaded. Each cycle first waits until JcUUID is non-empty or
 * GSGroupSaveUploader.allowPush is true. It then requests all purchases for that UUID and skips
 * the whole batch when the response is missing or not SUCCESS. Between cycles it sleeps on
 * unscaled time, and the static ForcePurchaseCheck can end that sleep early and switch the next
 * few sleeps to a different interval.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

public class AndroidStoreLoader : IStoreAndroidLoader
{
    private WebGlStoreSleep _webGlStoreSleep;
    private WebGlStoreSleep _webGlStoreSleepAfterPurchase;

    public AndroidStoreLoader(SoomlaStoreWebGlLoaderCircleUpdateDelay updateDelay = SoomlaStoreWebGlLoaderCircleUpdateDelay.Fast)
    {
        // Instance is static, so it always points at the most recently constructed loader.
        Instance = this;
        CurrentCircleUpdateDelay = updateDelay;
    }

    #region HandyProp

    public static IStoreAndroidLoader Instance { get; private set; }

    public SoomlaStoreWebGlLoaderCircleUpdateDelay CurrentCircleUpdateDelay { get; private set; }


    private string _serverAddr
    {
        get { return WebGlServerSettings.Instance.ServerAddr; }
    }


    #endregion


    #region OnePurchase

    public void StartCycleLoadingNotGrabbedItems(Action<SoomlaStoreAndroidLoaderResultBase<AndroidPurchasedItemInfo>> onResult)
    {
        CoroutineStarter.StartCoroutine(CycleLoadingNotGrabbedItemsAsync(onResult));
    }


    /// <summary>
    /// Shared by every loader, this is when the current between-cycle wait ends. Setting it to now
    /// ends the wait on the next frame.
    /// </summary>
    private static float _sleepEndTime = 0;

    /// <summary>
    /// Форсированно дергаем проверку
    /// </summary>
    public static void ForcePurchaseCheck()
    {
        _sleepEndTime = UnityEngine.Time.unscaledTime;
        // Example: with ForcedDelayAfterPurchase of 3, the loop polls at once, then uses
        // DelayAfterPurchase for the next three waits before it goes back to the regular delay.
        _sleepFocesCount = WebGlServerSettings.Instance.ForcedDelayAfterPurchase;
    }
    /// <summary>
    /// The number of upcoming waits that still use DelayAfterPurchase instead of the regular
    /// interval. Each cycle uses up one.
    /// </summary>
    private static int _sleepFocesCount = 0;

    private DateTime _dateTimeToReturnCircleLongDelay;
    private Coroutine _returnToLongDelayAfterTimeOutRoutine;

    private IEnumerator CycleLoadingNotGrabbedItemsAsync(Action<SoomlaStoreAndroidLoaderResultBase<AndroidPurchasedItemInfo>> onResult)
    {
        // Both intervals are read only once, when the coroutine starts.
        var sleepTime = WebGlServerSettings.Instance.GetDelaySecondsByDelayType(CurrentCircleUpdateDelay);
        var sleepTimeAfterPurchase = WebGlServerSettings.Instance.DelayAfterPurchase;

        while (true)
        {
            while (string.IsNullOrEmpty(JcConnectionHelper.JcUUID) && !GSGroupSaveUploader.allowPush)
            {
                yield return new WaitForSeconds(0.5f);
            }

            //создаем переменную
            com.cyrevex.dragracing.protocol.store.StoreGetAllPurchasesResponse responseData = null;
            // responseData stays null unless the nested request calls back, and the check below
            // treats a null response as a failed cycle.
            yield return WebGLStoreRequest.StoreGetAllPurchasesRequest(WebGlServerSettings.Instance.ServerAddr,
                JcConnectionHelper.JcUUID, response => { responseData = response; }
            );

            if (responseData != null && responseData.Status == com.cyrevex.dragracing.protocol.store.StoreStatus.SUCCESS)
            {
                foreach (var itemInfo in responseData.ItemsStoreInfoList)
                {
                    // Items are checked one by one, so a failed item is skipped without dropping
                    // the rest.
                    if (itemInfo.Status != com.cyrevex.dragracing.protocol.store.StoreStatus.SUCCESS)
                    {
                        continue;
                    }

                    WebGlPurchasedItemInfo info = new WebGlPurchasedItemInfo
                        {
                            productId = itemInfo.ItemStoreInfo.ItemStoreId,
                            payload = itemInfo.Payload,
                            recept = itemInfo.ItemStoreInfo.Receipt,
                            createDate = itemInfo.ItemStoreInfo.CreateDate,
                        }; //вызываем метод обработки покупок
                    ShopDescription.OnNotGrabbedItemLoaded(new SoomlaStoreWebGlLoaderResultBase<WebGlPurchasedItemInfo>()
                    {
                        Data = info,
                        ErrorMessage = null
                    });
                }
            }

            //задержка между итерациями цикла
            if (_sleepFocesCount > 0)
            {
                _sleepEndTime = UnityEngine.Time.unscaledTime + sleepTimeAfterPurchase;
                _sleepFocesCount--;
            }
            else
            {
                _sleepEndTime = UnityEngine.Time.unscaledTime + sleepTime;
            }

            // Checking unscaledTime every frame ignores Time.timeScale and lets ForcePurchaseCheck
            // shorten a wait that is already running.
            do
            {
                //обязательное условие, что-бы корутина переживала сворачивание
                yield return null;
            } while (UnityEngine.Time.unscaledTime < _sleepEndTime);
        }
    }

    #endregion
}
