/*
 * Keeps a persistent queue of store purchases in KeyValueStorage and checks them one by one. Each
 * purchase is stored under a generated id as four keys, the id suffixed with JSON, SIGN, ID and
 * PAYLOAD, and the id list itself is kept as one ';'-joined string. The instance
 * AfterPurchaseCheck stores the purchase first and then starts the static coroutine. That
 * coroutine runs CheckWorker on a thread and consumes, fails or keeps the record by the result.
 * DelayedCheck replays every record still stored, then consumes the balance of the given packs one
 * unit per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Soomla;
using Soomla.Store;
using System.Threading;

public class PurchaseCheck : MonoBehaviour
{
    public static bool CheatPauseBeforeVerification = false;
    /// <summary>
    /// CheckPositive and CheckNegative both remove the stored record. SomeError leaves it in
    /// storage, so the next DelayedCheck picks it up again.
    /// </summary>
    enum CheckResultType
    {
        CheckPositive,
        CheckNegative,
        SomeError
    }

    class CheckResult
    {
        internal CheckResultType type;
        internal string message;
    }

    /// <summary>
    /// Ignores its arguments and always returns CheckPositive with a fixed message; attemps is not
    /// read.
    /// </summary>
    static PurchaseCheck.CheckResult CheckWorker(string purchaseJSON, string purchaseSign, int attemps = 3)
    {
        CheckResult result = new CheckResult() { type = PurchaseCheck.CheckResultType.CheckNegative, message = string.Empty };

        result.type = PurchaseCheck.CheckResultType.CheckPositive;
        result.message = "UNITY_EDITOR dummy check";

        return result;
    }

    /// <summary>
    /// Like CheckWorker, this returns CheckPositive whatever the input.
    /// </summary>
    static PurchaseCheck.CheckResult CheckWorkerWebGl(string purchaseJSON, string purchaseSign, int attemps = 3)
    {
        CheckResult result = new CheckResult() { type = PurchaseCheck.CheckResultType.CheckNegative, message = string.Empty };

        result.type = PurchaseCheck.CheckResultType.CheckPositive;
        result.message = "UNITY_WEB_GL check";

        return result;
    }

    static string readIOSReceipt(string originalReceiptUrl)
    {
        string path = string.Empty;

        if (originalReceiptUrl.StartsWith("file://"))
        {
            path = originalReceiptUrl.Substring(7);
        }
        else
        {
            path = originalReceiptUrl;
        }

        byte[] bytes = System.IO.File.ReadAllBytes(path);
        return System.Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// The first yield defers the work by one frame. The set is read once here, so records added
    /// while the loop runs are not visited.
    /// </summary>
    public static IEnumerator DelayedCheck(List<PurchasableVirtualItem> specialMoneyPacks)
    {
        yield return null;

        var uncheked = GetInternalPurchases();

        foreach (var uniqId in uncheked)
        {
            string purchaseJSON;
            string purchaseSign;
            try
            {
                purchaseJSON = KeyValueStorage.GetValue(uniqId + "JSON");
                purchaseSign = KeyValueStorage.GetValue(uniqId + "SIGN");
                var purchaseID = KeyValueStorage.GetValue(uniqId + "ID");

                // The JSON and ID must be non-empty, but the signature only has to be non-null. A
                // record that fails this check is dropped for good rather than retried.
                if (purchaseJSON == null || purchaseJSON.Length == 0 || purchaseSign == null || purchaseID == null || purchaseID.Length == 0)
                {
                    UnityEngine.Debug.LogError("Unabe process purchase " + uniqId + ". Unable extract data");
                    DelInternal(uniqId);
                    continue;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Unabe process purchase " + uniqId + e.ToString());
                DelInternal(uniqId);
                continue;
            }

            // Waiting on the started coroutine checks the records one after another, never in
            // parallel.
            yield return Settings.Instance.StartCoroutine(AfterPurchaseCheck(uniqId, purchaseJSON, purchaseSign));
        }

        foreach (var specialPack in specialMoneyPacks)
        {
            // ConsumeOne is expected to lower the balance; the loop yields a frame after each unit
            // and stops at zero or on a null entry.
            while (specialPack != null && specialPack.GetBalance() > 0)
            {
                ShopDescription.ConsumeOne(specialPack);
                yield return null;
            }
        }
    }

    /// <summary>
    /// The check runs off the main thread, and the coroutine polls IsAlive once per frame. result
    /// is read only after the thread has ended. If the worker throws, result stays null and nothing
    /// is consumed, failed or deleted.
    /// </summary>
    public static IEnumerator AfterPurchaseCheck(string purchase, string purchaseJSON, string purchaseSign)
    {
        CheckResult result = null;
        Action worker = () =>
        {
            result = CheckWorker(purchaseJSON, purchaseSign);
        };

        var oThread = new Thread(new ThreadStart(worker));
        oThread.Start();
        do
        {
            yield return null;
        }
        while (oThread.IsAlive);

        if(result != null)
        {
            string payload;
            // The product and payload are read from storage by id, so this lookup must come before
            // DelInternal erases those keys.
            var purchasedProduct = findProduct(purchase, out payload);

            switch(result.type)
            {
                case CheckResultType.CheckPositive:
                    {
                        Debug.Log(string.Format("AfterPurchaseCheck: ConsumeInternal"));
                        bool success = ShopDescription.ConsumeInternal(purchase, payload, purchasedProduct);
                        DelInternal(purchase);
                    }
                    break;
                case CheckResultType.CheckNegative:
                    {
                        Debug.Log(string.Format("AfterPurchaseCheck: CheckNegative"));
                        DelInternal(purchase);
                        ShopDescription.OnFailPurchase(purchasedProduct, ShopDescription.ErrorReason.VerificationError);
                        GameEvents.Push(GameEvents.Event.АddMoneyPackFail, "Package", purchasedProduct != null ? purchasedProduct.Name : "unknown", "Reason", "hack", "Transition", BankScreen.Transition);
                    }
                    break;
                // The record is not deleted here, so the purchase stays queued for a retry by
                // DelayedCheck.
                case CheckResultType.SomeError:
                    {
                        Debug.Log(string.Format("AfterPurchaseCheck: SomeError"));
                        ShopDescription.OnFailPurchase(purchasedProduct, ShopDescription.ErrorReason.NetworkError);
                        GameEvents.Push(GameEvents.Event.АddMoneyPackFail, "Package", purchasedProduct != null ? purchasedProduct.Name : "unknown", "Reason", "network", "Transition", BankScreen.Transition);
                    }
                    break;
            }
        }

        yield return null;
    }

    /// <summary>
    /// An empty or missing value gives an empty set. Otherwise "a;b;a" gives {a, b}, because the
    /// set drops duplicates, and ids must never contain ';'.
    /// </summary>
    internal static HashSet<string> GetInternalPurchases()
    {
        HashSet<string> unchecked_purchases = new HashSet<string>();

        var packed = KeyValueStorage.GetValue("INTERNAL_PURCHASES");
        if (packed == null || packed.Length == 0)
        {
            return unchecked_purchases;
        }

        foreach (var item in packed.Split(new char[] { ';' }))
        {
            unchecked_purchases.Add(item);
        }

        return unchecked_purchases;
    }

    /// <summary>
    /// Joins with ';' and adds no separator before the first item: {a, b} becomes "a;b", and an
    /// empty set stores the empty string, which GetInternalPurchases reads back as no records.
    /// </summary>
    internal static void SetInternalPurchases(HashSet<string> purchases)
    {
        string packed = string.Empty;
        foreach (var item in purchases)
        {
            packed = (packed.Length > 0 ? packed + ";" : string.Empty) + item;
        }

        KeyValueStorage.SetValue("INTERNAL_PURCHASES", packed);
    }

    /// <summary>
    /// The id is the seconds since the Unix epoch as a decimal string. If it is already queued,
    /// "_0", "_1" and so on are appended until it is free, so "12.5" becomes "12.5_0". The four
    /// data keys are written before the id list, so the list is updated last.
    /// </summary>
    public static string AddInternal(string purchaseJSON, string purchaseSign, string id, string payload)
    {
        Debug.Log(String.Format("PurchaseCheck.AddInternal: payload {0}", payload));

        DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        var t = (DateTime.UtcNow - epochStart).TotalSeconds;
        var uniqId = t.ToString();

        var newids = GetInternalPurchases();
        int i = 0;
        var newid = uniqId;
        while(newids.Contains(newid))
        {
            newid = uniqId + '_' + i.ToString();
            ++i;
        }

        newids.Add(newid);

        KeyValueStorage.SetValue(newid + "JSON", purchaseJSON);
        KeyValueStorage.SetValue(newid + "SIGN", purchaseSign);
        KeyValueStorage.SetValue(newid + "ID", id);
        KeyValueStorage.SetValue(newid + "PAYLOAD", payload);

        SetInternalPurchases(newids);

        return newid;
    }

    /// <summary>
    /// An id not in the list changes nothing; a known id loses its four keys and the list is
    /// rewritten without it.
    /// </summary>
    public static void DelInternal(string purchase)
    {
        var purchases = GetInternalPurchases();
        if (purchases.Contains(purchase))
        {
            purchases.Remove(purchase);
            KeyValueStorage.DeleteKeyValue(purchase + "JSON");
            KeyValueStorage.DeleteKeyValue(purchase + "SIGN");
            KeyValueStorage.DeleteKeyValue(purchase + "ID");
            KeyValueStorage.DeleteKeyValue(purchase + "PAYLOAD");

            SetInternalPurchases(purchases);
        }
    }

    /// <summary>
    /// Returns ShopDescription's match for the stored ID and sets payload from the stored PAYLOAD
    /// key.
    /// </summary>
    internal static PurchasableVirtualItem findProduct(string purchase, out string payload)
    {
        var id = KeyValueStorage.GetValue(purchase + "ID");
        payload = KeyValueStorage.GetValue(purchase + "PAYLOAD");

        return ShopDescription.findProduct(id);
    }



    internal void AfterPurchaseCheck(string item_ID, string payload, Dictionary<string, string> extra)
    {
        string purchaseJSON;
        // Needs an initial value because the && below skips the second TryGetValue when
        // "originalJson" is missing.
        string purchaseSign = null;

        bool haveCheckInfo = extra.TryGetValue("originalJson", out purchaseJSON) && extra.TryGetValue("signature", out purchaseSign);

        if (!haveCheckInfo)
        {
            Debug.LogError("AfterPurchaseCheck: No required data in purchase extras - unable check");

            foreach (var kvp in extra)
            {
                Debug.LogError("AfterPurchaseCheck: extra key: " + kvp.Key + " value: " + kvp.Value);
            }

            // Without both "originalJson" and "signature" nothing is stored, so the purchase never
            // enters the queue and DelayedCheck will not see it.
            return;
        }

        // Storing before checking means the purchase is still queued if the check never completes,
        // and DelayedCheck will run it again later.
        var purchase = AddInternal(purchaseJSON, purchaseSign, item_ID, payload);
        Settings.Instance.StartCoroutine(PurchaseCheck.AfterPurchaseCheck(purchase, purchaseJSON, purchaseSign));
    }
}
