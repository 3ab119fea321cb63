/*
 * Sends Google Play, iOS and GameKit purchase records to a store service as Unity coroutines,
 * using Thrift JSON over HTTP. Each public request method fills a protocol request with the app
 * bundle, a timestamp, the product and player ids and the store-specific receipt. It then yields a
 * worker that calls SendAsync up to POST_LOG_ATTEMPTS times, stopping once response data arrives.
 * SendAsync runs the blocking Thrift calls on thread-pool threads and polls a flag each frame,
 * writing data or an error into a shared LogStoreResult. ProccessRequestResult hands the final
 * data to the caller's callback.
 */
using System;
using System.Collections;
using System.Threading;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

public class LogStoreRequest
{
    /// <summary>
    /// Upper bound on SendAsync calls per log request; the worker stops sooner as soon as one
    /// attempt yields response data.
    /// </summary>
    const int POST_LOG_ATTEMPTS = 3;

    /// <summary>
    /// Stores the receive function's result in data when the transport reports no error; otherwise
    /// it stores the transport error, prefixed with the class name, in message.
    /// </summary>
    static void ProccessTransportData<T>(TWebGLUnityHttpClient transport, Func<object> recvFunc, LogStoreResult<T> result)
    {
        if (string.IsNullOrEmpty(transport.Error))
        {
            result.data = (T)recvFunc();
        }
        else
        {
            result.message = string.Format("LogStoreRequest: {0}", transport.Error);
        }
    }

    /// <summary>
    /// Performs one send/receive round trip with a fresh HTTP client and Thrift client on each
    /// call. The two selector delegates pick the typed send and recv methods of the generated
    /// client, so one body serves every request type. The caller yields it as a nested coroutine
    /// and resumes only after both steps finish or one fails. On failure res.message gets the
    /// exception type and text, and res.data is left unchanged.
    /// </summary>
    private static IEnumerator SendAsync<TRequest, TResult>(string serverAddr, TRequest request, 
        Func<com.cyrevex.dragracing.protocol.store.StoreService.Client, Action<TRequest>> getSendMethod, 
        Func<com.cyrevex.dragracing.protocol.store.StoreService.Client, Func<object>> getRecvFunc, LogStoreResult<TResult> res)
         where TResult: class
    {
        THttpClient httpClient = new THttpClient(new Uri(serverAddr));
        TJSONProtocol protocol = new TJSONProtocol(httpClient);
        com.cyrevex.dragracing.protocol.store.StoreService.Client client = new com.cyrevex.dragracing.protocol.store.StoreService.Client(protocol);
        httpClient.Open();
        bool isLoading = true;
        string error = null;
        // The blocking send runs off the main thread so frames keep running; the captured
        // isLoading and error variables are the only channel back to the coroutine.
        ThreadPool.QueueUserWorkItem((v) => {
            try
            {
                getSendMethod(client)(request);
            }
            catch (Exception ex)
            {
                error = ex.GetType().ToString() + " " + ex.Message;
            }
            isLoading = false;
        });
        // Yields one frame at a time until the worker thread clears the flag.
        while (isLoading)
        {
            yield return null;
        }

        // A failed send ends the round trip here, so recv is never called after a send that threw.
        if (error != null)
        {
            res.message = error;
            yield break;
        }

        // The flag is re-armed before the receive step is queued; error is still null here because
        // the send succeeded.
        isLoading = true;
        ThreadPool.QueueUserWorkItem((v) =>
        {
            try
            {
                object recieveResult = getRecvFunc(client)();
                // The as cast leaves data null when the received object is not a TResult, and the
                // worker treats that like a failed attempt.
                res.data = recieveResult as TResult;
            }
            catch (Exception ex)
            {
                error = ex.GetType().ToString() + " " + ex.Message;
            }
            isLoading = false;
        });
        while (isLoading)
        {
            yield return null;
        }

        if (error != null)
        {
            res.message = error;
            yield break;
        }
    }

    class LogGooglePlayPurchaseResult : LogStoreResult<com.cyrevex.dragracing.protocol.store.LogGooglePlayPurchaseResponse>
    {

    }

    /// <summary>
    /// Retries the Google Play log call, reusing one res object across attempts, so message is not
    /// reset between them. Example: fail, fail, success makes three SendAsync calls and stops;
    /// three failures leave data null and message holding the last error. res then goes to
    /// onResult.
    /// </summary>
    private static IEnumerator LogGooglePlayPurchaseWorker(string serverAddr,
        com.cyrevex.dragracing.protocol.store.LogGooglePlayPurchaseRequest request, Action<LogGooglePlayPurchaseResult> onResult)
    {
        int attempts = POST_LOG_ATTEMPTS;
        LogGooglePlayPurchaseResult res = new LogGooglePlayPurchaseResult() { data = null, message = string.Empty };
        while (attempts > 0)
        {
            yield return SendAsync(serverAddr,
                request,
                (client) => client.send_logGooglePlayPurchase,
                (client) => client.recv_logGooglePlayPurchase,
                res);

            if (res.data != null)
            {
                break;
            }

			--attempts;
        }

        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// The worker's callback assigns result before the yielded worker completes, so result is read
    /// only after the yield. Any non-empty message is logged here whether or not data arrived, and
    /// ProccessRequestResult logs again when data is null.
    /// </summary>
    public static IEnumerator LogGooglePlayPurchaseRequest(string playerUUID, string productId, string purchaseToken, Action<com.cyrevex.dragracing.protocol.store.LogGooglePlayPurchaseResponse> onResponse)
    {
        string serverAddr = LogStoreSettings.Instance.ServerAddr;
        LogGooglePlayPurchaseResult result = null;
        com.cyrevex.dragracing.protocol.store.LogGooglePlayPurchaseRequest request = new com.cyrevex.dragracing.protocol.store.LogGooglePlayPurchaseRequest();
        request.AppBundle = Application.identifier;
        request.Date = DateTime.Now.ToMilisecondsTimestamp();
        request.ProductId = productId;
        request.Uuid = playerUUID;
        request.PurchaseToken = purchaseToken;
        yield return LogGooglePlayPurchaseWorker(serverAddr, request, (sendResult) => {
            result = sendResult;
        });
        if (!string.IsNullOrEmpty(result.message))
        {
            Debug.LogError("LogGooglePlayPurchaseRequest error: " + result.message);
        }

        ProccessRequestResult(result, onResponse);
    }

    class LogIOSPurchaseResult : LogStoreResult<com.cyrevex.dragracing.protocol.store.LogIOSPurchaseResponse>
    {

    }

    /// <summary>
    /// Same retry loop as the Google Play worker, bound to the iOS send and recv methods.
    /// </summary>
    private static IEnumerator LogIOSPurchaseWorker(string serverAddr,
        com.cyrevex.dragracing.protocol.store.LogIOSPurchaseRequest request, Action<LogIOSPurchaseResult> onResult)
    {
        int attempts = POST_LOG_ATTEMPTS;
        LogIOSPurchaseResult res = new LogIOSPurchaseResult() { data = null, message = string.Empty };
        while (attempts > 0)
        {
            yield return SendAsync(serverAddr,
                request,
                (client) => client.send_logIOSPurchase,
                (client) => client.recv_logIOSPurchase,
                res);

            if (res.data != null)
            {
                break;
            }

			--attempts;
        }

        onResult.SafetyInvoke(res);
    }

    /// <summary>
    /// Unlike the Google Play path, nothing is logged here; a failure shows up only through
    /// ProccessRequestResult when data is null.
    /// </summary>
    public static IEnumerator LogIOSPurchaseRequest(string playerUUID, string productId, string recieptData, Action<com.cyrevex.dragracing.protocol.store.LogIOSPurchaseResponse> onResponse)
    {
        string serverAddr = LogStoreSettings.Instance.ServerAddr;
        LogIOSPurchaseResult result = null;
        com.cyrevex.dragracing.protocol.store.LogIOSPurchaseRequest request = new com.cyrevex.dragracing.protocol.store.LogIOSPurchaseRequest();
        request.AppBundle = Application.identifier;
        request.Date = DateTime.Now.ToMilisecondsTimestamp();
        request.ProductId = productId;
        request.Uuid = playerUUID;
        request.ReceiptData = recieptData;
        yield return LogIOSPurchaseWorker(serverAddr, request, (sendResult) => {
            result = sendResult;
        });

        ProccessRequestResult(result, onResponse);
    }

    class LogGameKitPurchaseResult : LogStoreResult<com.cyrevex.dragracing.protocol.store.LogGameKitPurchaseResponse>
    {

    }

    /// <summary>
    /// Same retry loop, bound to the GameKit send and recv methods.
    /// </summary>
    private static IEnumerator LogGameKitPurchaseWorker(string serverAddr,
        com.cyrevex.dragracing.protocol.store.LogGameKitPurchaseRequest request, Action<LogGameKitPurchaseResult> onResult)
    {
        int attempts = POST_LOG_ATTEMPTS;
        LogGameKitPurchaseResult res = new LogGameKitPurchaseResult() { data = null, message = string.Empty };
        while (attempts > 0)
        {
            yield return SendAsync(serverAddr,
                request,
                (client) => client.send_logGameKitPurchase,
                (client) => client.recv_logGameKitPurchase,
                res);

            if (res.data != null)
            {
                break;
            }

			--attempts;
        }

        onResult.SafetyInvoke(res);
    }

    public static IEnumerator LogGameKitPurchaseRequest(string playerUUID, string productId, string reciept, Action<com.cyrevex.dragracing.protocol.store.LogGameKitPurchaseResponse> onResponse)
    {
        string serverAddr = LogStoreSettings.Instance.ServerAddr;
        LogGameKitPurchaseResult result = null;
        com.cyrevex.dragracing.protocol.store.LogGameKitPurchaseRequest request = new com.cyrevex.dragracing.protocol.store.LogGameKitPurchaseRequest();
        request.AppBundle = Application.identifier;
        request.Date = DateTime.Now.ToMilisecondsTimestamp();
        request.ProductId = productId;
        request.Uuid = playerUUID;
        request.Receipt = reciept;
        yield return LogGameKitPurchaseWorker(serverAddr, request, (sendResult) => {
            result = sendResult;
        });

        ProccessRequestResult(result, onResponse);
    }

    /// <summary>
    /// Shared last step for all three request methods. It logs message when no data arrived, then
    /// passes data, null on failure, to onResponse. Exceptions, including any thrown by the
    /// callback, are logged instead of escaping into the coroutine.
    /// </summary>
    static void ProccessRequestResult<TResult>(LogStoreResult<TResult> result, Action<TResult> onResponse)
    {
        try
        {
            if (result.data == null)
            {
                Debug.LogError(result.message);
            }

            onResponse.SafetyInvoke(result.data);
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
