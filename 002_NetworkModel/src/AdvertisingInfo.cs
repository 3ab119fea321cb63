/*
 * Tracks per-purchase counters for advertising in the saved profile and prepares a registration
 * request for the advertising id. UpdateInfo bumps a counter, clears the registered flag, saves
 * and starts the submit coroutine, which fills in the id and builds an encrypted request. A reply
 * that echoes the stored id sets the flag, so later checks stop early.
 */
using System;
using System.Collections;
using UnityEngine;
using com.selsario.services;
using Thrift.Transport;

public class AdvertisingInfo
{
    #region VARIABLES
    private static TcpRequest tcpRequest = null;
    #endregion
    
    #region METHODS
    private static string GetUid()
    {
        try
        {
            var ajc = new AndroidJavaClass("com.selsario.unitybridge.ProxyActivity");
            return ajc.CallStatic<string>("AdvertisingId");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    public static void UpdateInfo(int purchaseId)
    {
        var info = Settings.Instance.profile.ServiceData.AdInfo;
        // The array is indexed by purchase id. For example, length 3 with purchaseId 5 grows to
        // length 6: indices 0-2 are copied, 3-5 are zeroed, and then index 5 becomes 1.
        if (info.Purchases == null)
        {
            info.Purchases = new byte[purchaseId + 1];
            for (var i = 0; i < info.Purchases.Length; i++) info.Purchases[i] = 0;
        }
        else if (info.Purchases.Length < purchaseId + 1)
        {
            var oldPurchases = info.Purchases;
            info.Purchases = new byte[purchaseId + 1];
            for (var i = 0; i < info.Purchases.Length; i++)
                info.Purchases[i] = i < oldPurchases.Length ? oldPurchases[i] : (byte) 0;
        }

        // Counts saturate, so 255 plus one is clamped back to 255 instead of wrapping to 0.
        info.Purchases[purchaseId] = (byte) Mathf.Clamp(info.Purchases[purchaseId] + 1, 0, 255);
        Settings.Instance.profile.ServiceData.AdIdRegistred = false;
        Settings.Instance.SaveProfile();
        CheckForSubmit();
    }

    public static void CheckForSubmit()
    {
        CoroutineStarter.StartCoroutine(_CheckForSubmit());
    }

    private static IEnumerator _CheckForSubmit()
    {
        // Polls once per frame until a session exists, because its address and port are needed for
        // the connection below.
        while (SessionInfo.SafeInstance == null)
            yield return null;
        var service = Settings.Instance.profile.ServiceData;
        if (service.AdIdRegistred) yield break;
        // A null result from the Java bridge ends this attempt. The id stays null, so the next
        // check asks again.
        if (service.AdInfo.Id == null)
        {
            service.AdInfo.Id = GetUid();
            if (service.AdInfo.Id == null) yield break;
        }

        if (tcpRequest == null)
            tcpRequest = new TcpRequest(SessionInfo.Instance.ServiceAddr, SessionInfo.Instance.ServicePort);

        var sid = Protection.Instance.Encrypt(Settings.Instance.profile.Version.OnlineUid);
        var request = new MessageWrap(sid, ServiceOpp.AdvertisingInfo);
        var sinfo = TMemoryBuffer.SerializeCompact(Settings.Instance.profile.ServiceData.AdInfo);

        request.RequestUid = service.AdInfo.Id;
        request.Profile = new UserProfile(sinfo);
    }

    private static void OnAdInfoAnswer(byte[] data)
    {
        try
        {
            var answer = TMemoryBuffer.DeSerializeCompact<SupportRequestAnswer>(data);
            var service = Settings.Instance.profile.ServiceData;
            if (answer.Uid == service.AdInfo.Id)
            {
                service.AdIdRegistred = true;
                Settings.Instance.SaveProfile();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    #endregion
}
