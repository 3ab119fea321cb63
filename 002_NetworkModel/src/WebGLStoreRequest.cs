/*
 * Runs store calls as Unity coroutines: fetching a purchase URL, pending or all purchases, market
 * items, confirming received purchases, and validating Android or iOS purchases. Each public
 * request method builds a Thrift request and yields a private worker. The worker calls SendAsync
 * up to three times until a decoded response arrives, then passes the result back through a
 * callback. The public method hands that result to ProccessRequestResult, which logs a failure and
 * forwards the data, possibly null, to the caller. Nothing is sent until the returned IEnumerator
 * is enumerated, normally by starting it as a coroutine.
 */
using System;
using System.Collections;
using com.cyrevex.dragracing.protocol.store;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

/// <summary>
/// Static helpers only; every call builds its own transport and client, so concurrent requests
/// share no connection state.
/// </summary>
public class WebGLStoreRequest
{
    /// <summary>
    /// Closed generic subclasses give each worker a concrete result type for its callback; they add
    /// no members.
    /// </summary>
    private class GetWebGlPurchaseUrlResult : WebGlStoreResult<WebGlStoreGetPurchaseUrlResponse>
    {
    }

    private class GetWebGlWaitedPurchasesResult : WebGlStoreResult<WebGlStoreGetWaitedPurchasesResponse>
    {
    }

    private class GetWebGlAllPurchasesResult : WebGlStoreResult<WebGlStoreGetAllPurchasesResponse>
    {
    }

    private class GetWebGlMarketItemListResult : WebGlStoreResult<WebGlStoreMarketGetItemListResponse>
    {
    }

    private class ConfirmPurchasesReceivingResult : WebGlStoreResult<WebGlStoreConfirmPurchasesReceivingResponse>
    {
    }

    private class AndroidValidateResult : WebGlStoreResult<AndroidValidateResponse>
    {
    }

    private class IosValidateResult : WebGlStoreResult<IosValidateResponse>
    {
    }

    private class StoreGetAllPurchasesResult : WebGlStoreResult<StoreGetAllPurchasesResponse>
    {
    }

    /// <summary>
    /// Decodes a finished call into result: a transport error wins over decoding, and a decode
    /// exception becomes the message text instead of propagating out of the coroutine.
    /// </summary>
    private static void ProccessTransportData<T>(TWebGLUnityHttpClient transport, Func<object> recvFunc, WebGlStoreResult<T> result)
    {
        // A non-empty Error means no usable response body, so recvFunc is skipped entirely.
        if (string.IsNullOrEmpty(transport.Error))
        {
            // The cast assumes the recv delegate returns exactly T; a mismatched send/recv pair in
            // a worker is reported as an error message here.
            try
            {
                // On success data becomes non-null for the workers' retry checks, assuming recv
                // returns a non-null object; message is left as it was.
                result.data = (T) recvFunc();
            }
            catch (Exception e)
            {
                result.message = string.Format("ChampionshipService: {0}", e.Message);
            }
        }
        else
        {
            result.message = string.Format("ChampionshipService: {0}", transport.Error);
        }
    }

    /// <summary>
    /// Performs one round trip using the JSON protocol: the send delegate writes the call into the
    /// transport, SendData is yielded until the HTTP exchange completes, and only then is the recv
    /// delegate read. Send and recv must be the matching pair of one service method.
    /// </summary>
    private static IEnumerator SendAsync<TRequest, TResult>(string serverAddr,
        TRequest request,
        Func<StoreService.Client, Action<TRequest>> getSendMethod,
        Func<StoreService.Client, Func<object>> getRecvFunc,
        WebGlStoreResult<TResult> res)
    {
        // A fresh transport per attempt, so a retry never reuses a failed request's buffered
        // bytes.
        var transport = new TWebGLUnityHttpClient(serverAddr);
        var protocol = new TJSONProtocol(transport);
        var storeClient = new StoreService.Client(protocol);
        transport.Open();
        // The delegate picks which client method writes the request; the curried form lets one
        // helper serve every service method.
        getSendMethod(storeClient)(request);
        yield return transport.SendData();
        ProccessTransportData(transport, getRecvFunc(storeClient), res);
    }

    /// <summary>
    /// Same round trip as SendAsync but for parameterless calls and with the compact protocol, so
    /// the server must accept that encoding for the method used.
    /// </summary>
    private static IEnumerator Send<TResult>(string serverAddr,
        Func<StoreService.Client, Action> getSendMethod,
        Func<StoreService.Client, Func<object>> getRecvFunc,
        WebGlStoreResult<TResult> res)
    {
        var transport = new TWebGLUnityHttpClient(serverAddr);
        var protocol = new TCompactProtocol(transport);
        var storeClient = new StoreService.Client(protocol);
        transport.Open();
        // Only writes the call; nothing goes over the network until SendData below.
        getSendMethod(storeClient)();
        yield return transport.SendData();
        ProccessTransportData(transport, getRecvFunc(storeClient), res);
    }   

    #region GetWebGlPurchaseUrlRequest

    /// <summary>
    /// Retries the purchase URL call: attempts starts at 3, so failures count it down to 2, then 1,
    /// then 0, and the loop ends after at most three sends with no delay between them.
    /// </summary>
    private static IEnumerator GetWebGlPurchaseUrlWorker(
        string serverAddr,
        WebGlStoreGetPurchaseUrlRequest request, 
        Action<GetWebGlPurchaseUrlResult> onResult)
    {
        int attempts = 3;
        // One result object is reused across attempts; each attempt overwrites data or message, so
        // after the loop it reflects the outcome of the final attempt.
        var res = new GetWebGlPurchaseUrlResult
        {
            data = null,
            message = string.Empty
        };

        while (true)
        {
            yield return SendAsync(serverAddr, request,
                client => client.send_getWebGlPurchaseUrl,
                client => client.recv_getWebGlPurchaseUrl,
                res);

            // A non-null data is the only success signal; an error message alone triggers another
            // attempt.
            if (res.data != null)
            {
                break;
            }

            if (--attempts <= 0)
            {
                break;
            }
        }

        // Called whether or not an attempt succeeded, so the caller always gets the result object.
        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// Public entry for a purchase URL; the response, or null on failure, reaches onResponse after
    /// the coroutine finishes.
    /// </summary>
    public static IEnumerator GetWebGlPurchaseUrlRequest(
        string serverAddr,
        string userUUID,
        string itemStoreId,
        string payload,
        Action<WebGlStoreGetPurchaseUrlResponse> onResponse)
    {

        // Filled by the worker's callback before the worker coroutine ends, so it is set by the
        // time the next line after the yield runs.
        GetWebGlPurchaseUrlResult result = null;

        var request = new WebGlStoreGetPurchaseUrlRequest
        {
            UserUUID = userUUID,
            ItemStoreId = itemStoreId,
            Payload = payload
        };
        // Yielding the worker's IEnumerator runs it to completion inside this coroutine before
        // continuing.
        yield return GetWebGlPurchaseUrlWorker(serverAddr, request, BuildWWWRequest => result = BuildWWWRequest);
        ProccessRequestResult(result, onResponse);
    }

    #endregion

    #region GetWebGlWaitedPurchasesRequest

    /// <summary>
    /// Same three-attempt loop as the purchase URL worker, for the purchases still waiting for the
    /// user.
    /// </summary>
    private static IEnumerator GetWebGlWaitedPurchasesWorker(
        string serverAddr,
        WebGlStoreGetWaitedPurchasesRequest request,
        Action<GetWebGlWaitedPurchasesResult> onResult)
    {
        int attempts = 3;
        var res = new GetWebGlWaitedPurchasesResult
        {
            data = null,
            message = string.Empty
        };

        while (true)
        {
            yield return SendAsync(serverAddr, request,
                client => client.send_getWebGlWaitedPurchases,
                client => client.recv_getWebGlWaitedPurchases, 
                res);

            if (res.data != null)
            {
                break;
            }

            if (--attempts <= 0)
            {
                break;
            }
        }

        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// Requests waited purchases for one user; only UserUUID is sent.
    /// </summary>
    public static IEnumerator GetWebGlWaitedPurchasesRequest(
        string serverAddr,
        string userUUID,
        Action<WebGlStoreGetWaitedPurchasesResponse> onResponse)
    {

        GetWebGlWaitedPurchasesResult result = null;

        var request = new WebGlStoreGetWaitedPurchasesRequest
        {
            UserUUID = userUUID
        };
        yield return GetWebGlWaitedPurchasesWorker(serverAddr, request, BuildWWWRequest => result = BuildWWWRequest);
        ProccessRequestResult(result, onResponse);
    }

    #endregion

    #region GetWebGlAllPurchasesRequest

    /// <summary>
    /// Three-attempt loop for the full purchase history.
    /// </summary>
    private static IEnumerator GetWebGlAllPurchasesWorker(
        string serverAddr,
        WebGlStoreGetAllPurchasesRequest request,
        Action<GetWebGlAllPurchasesResult> onResult)
    {
        int attempts = 3;
        var res = new GetWebGlAllPurchasesResult
        {
            data = null,
            message = string.Empty
        };

        while (true)
        {
            yield return SendAsync(serverAddr, request,
                client => client.send_getWebGlAllPurchases,
                client => client.recv_getWebGlAllPurchases, 
                res);

            if (res.data != null)
            {
                break;
            }

            if (--attempts <= 0)
            {
                break;
            }
        }

        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// Requests all purchases of one user; failure delivers null to onResponse after logging.
    /// </summary>
    public static IEnumerator GetWebGlAllPurchasesRequest(
        string serverAddr,        
        string userUUID,
        Action<WebGlStoreGetAllPurchasesResponse> onResponse)
    {

        GetWebGlAllPurchasesResult result = null;

        var request = new WebGlStoreGetAllPurchasesRequest
        {
            UserUUID = userUUID
        };
        yield return GetWebGlAllPurchasesWorker(serverAddr, request, BuildWWWRequest => result = BuildWWWRequest);
        ProccessRequestResult(result, onResponse);
    }

    #endregion

    #region GetWebGlMarketItemListRequest

    /// <summary>
    /// Three-attempt loop for the market item list.
    /// </summary>
    private static IEnumerator GetWebGlMarketItemListWorker(
        string serverAddr,
        WebGlStoreMarketGetItemListRequest request,
        Action<GetWebGlMarketItemListResult> onResult)
    {
        int attempts = 3;
        var res = new GetWebGlMarketItemListResult
        {
            data = null,
            message = string.Empty
        };

        while (true)
        {
            yield return SendAsync(serverAddr, request,
                client => client.send_getWebGlMarketItemList,
                client => client.recv_getWebGlMarketItemList, 
                res);

            if (res.data != null)
            {
                break;
            }

            if (--attempts <= 0)
            {
                break;
            }
        }

        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// Sends an empty request, since the item list takes no parameters on the client side.
    /// </summary>
    public static IEnumerator GetWebGlMarketItemListRequest(
        string serverAddr,
        Action<WebGlStoreMarketGetItemListResponse> onResponse)
    {

        GetWebGlMarketItemListResult result = null;

        var request = new WebGlStoreMarketGetItemListRequest();
        yield return GetWebGlMarketItemListWorker(serverAddr, request, BuildWWWRequest => result = BuildWWWRequest);
        ProccessRequestResult(result, onResponse);
    }
    #endregion

    #region ConfirmPurchasesReceivingRequest

    /// <summary>
    /// Three-attempt loop for the receipt confirmation call; a retried call may reach the server
    /// more than once if an earlier attempt was processed but its response failed to decode.
    /// </summary>
    private static IEnumerator ConfirmPurchasesReceivingWorker(
        string serverAddr,
        WebGlStoreConfirmPurchasesReceivingRequest request,
        Action<ConfirmPurchasesReceivingResult> onResult)
    {
        int attempts = 3;
        var res = new ConfirmPurchasesReceivingResult
        {
            data = null,
            message = string.Empty
        };

        while (true)
        {
            yield return SendAsync(serverAddr, request,
                client => client.send_confirmPurchasesReceiving,
                client => client.recv_confirmPurchasesReceiving, 
                res);

            if (res.data != null)
            {
                break;
            }

            if (--attempts <= 0)
            {
                break;
            }
        }

        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// Confirms received purchases for a user; the confirmation response is forwarded as-is.
    /// </summary>
    public static IEnumerator ConfirmPurchasesReceivingRequest(
        string serverAddr,        
        string userUUID,
        Action<WebGlStoreConfirmPurchasesReceivingResponse> onResponse)
    {

        ConfirmPurchasesReceivingResult result = null;

        var request = new WebGlStoreConfirmPurchasesReceivingRequest
        {
            UserUUID = userUUID
        };
        yield return ConfirmPurchasesReceivingWorker(serverAddr, request, BuildWWWRequest => result = BuildWWWRequest);
        ProccessRequestResult(result, onResponse);
    }

    #endregion

    #region AndroidValidateRequest

    /// <summary>
    /// Three-attempt loop for Android purchase validation.
    /// </summary>
    private static IEnumerator AndroidValidateWorker(
        string serverAddr,
        AndroidValidateRequest request,
        Action<AndroidValidateResult> onResult)
    {
        int attempts = 3;
        var res = new AndroidValidateResult
        {
            data = null,
            message = string.Empty
        };

        while (true)
        {
            yield return SendAsync(serverAddr, request,
                client => client.send_androidValidate,
                client => client.recv_androidValidate, 
                res);

            if (res.data != null)
            {
                break;
            }

            if (--attempts <= 0)
            {
                break;
            }
        }

        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// Unlike the other entry points this takes no server address; it reads
    /// WebGlServerSettings.Instance.ServerAddr when the coroutine runs.
    /// </summary>
    public static IEnumerator AndroidValidateRequest(
        string userUUID,
        string content,
        string orderId,
        Action<AndroidValidateResponse> onResponse)
    {

        AndroidValidateResult result = null;

        // Sends the purchase content and order id; content goes into the field named
        // EncriptContent.
        var request = new AndroidValidateRequest
        {
            UserUUID = userUUID,
            EncriptContent = content,
            OrderId = orderId
        };
        yield return AndroidValidateWorker(WebGlServerSettings.Instance.ServerAddr, request, BuildWWWRequest => result = BuildWWWRequest);
        ProccessRequestResult(result, onResponse);
    }
    #endregion

    #region IosValidateRequest

    /// <summary>
    /// Three-attempt loop for iOS purchase validation.
    /// </summary>
    private static IEnumerator IosValidateWorker(
        string serverAddr,
        IosValidateRequest request,
        Action<IosValidateResult> onResult)
    {
        int attempts = 3;
        var res = new IosValidateResult
        {
            data = null,
            message = string.Empty
        };

        while (true)
        {
            yield return SendAsync(serverAddr, request,
                client => client.send_iosValidate,
                client => client.recv_iosValidate, 
                res);

            if (res.data != null)
            {
                break;
            }

            if (--attempts <= 0)
            {
                break;
            }
        }

        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// Validates iOS purchase content; unlike the Android call, no order id is sent.
    /// </summary>
    public static IEnumerator IosValidateRequest(
        string serverAddr,
        string userUUID,
        string content,
        Action<IosValidateResponse> onResponse)
    {

        IosValidateResult result = null;

        var request = new IosValidateRequest
        {
            UserUUID = userUUID,
            EncriptContent = content
        };
        yield return IosValidateWorker(serverAddr, request, BuildWWWRequest => result = BuildWWWRequest);
        ProccessRequestResult(result, onResponse);
    }
    #endregion

    #region StoreGetAllPurchasesRequest

    /// <summary>
    /// Three-attempt loop for the store-wide purchase listing.
    /// </summary>
    private static IEnumerator StoreGetAllPurchasesWorker(
        string serverAddr,
        StoreGetAllPurchasesRequest request,
        Action<StoreGetAllPurchasesResult> onResult)
    {
        int attempts = 3;
        var res = new StoreGetAllPurchasesResult
        {
            data = null,
            message = string.Empty
        };

        while (true)
        {
            yield return SendAsync(serverAddr, request,
                client => client.send_storeGetAllPurchases,
                client => client.recv_storeGetAllPurchases, 
                res);

            if (res.data != null)
            {
                break;
            }

            if (--attempts <= 0)
            {
                break;
            }
        }

        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// Requests all store purchases for a user through the storeGetAllPurchases method.
    /// </summary>
    public static IEnumerator StoreGetAllPurchasesRequest(
        string serverAddr,
        string userUUID,
        Action<StoreGetAllPurchasesResponse> onResponse)
    {

        StoreGetAllPurchasesResult result = null;

        var request = new StoreGetAllPurchasesRequest
        {
            UserUUID = userUUID
        };
        yield return StoreGetAllPurchasesWorker(serverAddr, request, BuildWWWRequest => result = BuildWWWRequest);
        ProccessRequestResult(result, onResponse);
    }
    #endregion

    #region ProccessRequestResult

    /// <summary>
    /// Final step of every public request: logs the message when data is null and still invokes
    /// onResponse, so callers must handle a null response.
    /// </summary>
    private static void ProccessRequestResult<TResult>(WebGlStoreResult<TResult> result, Action<TResult> onResponse)
    {
        // Catches an exception thrown by the callback itself and logs it instead of letting it end
        // the coroutine.
        try
        {
            if (result.data == null)
            {
                // Logs the transport or decode message left by ProccessTransportData; it may be
                // empty if no attempt recorded one.
                Debug.LogError(result.message);
            }
            onResponse.SafetyInvoke(result.data);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    #endregion
}

/// <summary>
/// Holds one call's outcome: data is non-null on success, and message holds the error text
/// otherwise.
/// </summary>
public class WebGlStoreResult<T>
{
    public string message;
    public T data;
}

/// <summary>
/// Wall-clock delay usable as a coroutine step: while MoveNext returns true the enclosing coroutine
/// waits another frame.
/// </summary>
class WebGlStoreSleep : IEnumerator
{
    private float _delaySeconds;
    /// <summary>
    /// Absolute local time at which the delay ends; computed once, so changes to the system clock
    /// shift the wait.
    /// </summary>
    private DateTime _endDateTime;

    /// <summary>
    /// The countdown starts at construction: for 1.5 seconds the end time is now plus 1.5 s, and a
    /// zero or negative delay ends on the first MoveNext.
    /// </summary>
    public WebGlStoreSleep(float delaySeconds)
    {
        var duration = TimeSpan.FromSeconds(delaySeconds);
        _endDateTime = DateTime.Now + duration;
    }

    /// <summary>
    /// Only stores the value; the end time is changed solely by the constructor and Stop.
    /// </summary>
    public void StartDelay(float delaySeconds)
    {
        _delaySeconds = delaySeconds;
    }

    /// <summary>
    /// Never assigned, so it stays null and each step simply waits one frame.
    /// </summary>
    public object Current { get; private set; }

    public bool MoveNext()
    {
        // Only reports whether time remains; it has no side effects, so it can be polled
        // repeatedly.
        return DateTime.Now < _endDateTime;
    }

    /// <summary>
    /// Does nothing; a finished sleep cannot be restarted through Reset.
    /// </summary>
    public void Reset()
    {
    }

    /// <summary>
    /// Ends the wait early by moving the end time to now; if the delay has already passed it
    /// returns without changing anything.
    /// </summary>
    public void Stop()
    {
        if (!MoveNext()) return;
        _endDateTime = DateTime.Now;
    }
}
