/*
 * Sends one "support championship" request at a time over a TCP service and saves the request id
 * it returns in the profile. Send checks IsDone, marks a request as pending and stamps the time.
 * SendRequest sends the user's encrypted id and a serialized network save, and onSupportResponse
 * parses the answer and clears the pending flag. Another request cannot go out until an answer
 * arrives or 60 seconds pass.
 */
using System;
using UnityEngine;
using com.selsario.services;
using Thrift.Transport;

public class ChampionshipSupportRequest
{
    private const double WAIT_SECONDS = 60;
    /// <summary>
    /// Send clears this, and either the response handler or the timeout in IsDone sets it again.
    /// </summary>
    private static bool _isDone = false;
    private static TcpRequest tcpRequest = null;
    /// <summary>
    /// It starts at MinValue, so the elapsed time is huge and the first IsDone call returns true.
    /// </summary>
    private static DateTime timeRequested = DateTime.MinValue;
    private static TcpRequest.OnResponse bld = null;

    public static bool IsDone()
    {
        // A lost response blocks sending for at most WAIT_SECONDS: a request sent 61 seconds ago
        // counts as done even without an answer.
        var sec = (DateTime.Now - timeRequested).TotalSeconds;
        if (sec > WAIT_SECONDS)
        {
            _isDone = true;
        }

        return _isDone;
    }

    public static void Send(byte[] champID)
    {
        if (!IsDone())
        {
            return;
        }
        _isDone = false;

        timeRequested = DateTime.Now;
        SendRequest(ServiceOpp.SupportChampionship, champID, 0, onSupportResponse);
    }

    private static void SendRequest(ServiceOpp oppType, byte[] champID, int env = 0, TcpRequest.OnResponse onResponse = null)
    {
        Debug.LogError(" Championship1PercentRequests  Send request ");
        if (tcpRequest == null)
        {
            // It is created on first use and reused for every later request.
            tcpRequest = new TcpRequest(SessionInfo.Instance.ServiceAddr, SessionInfo.Instance.ServicePort);
        }

        var userId = Protection.Instance.Encrypt(Settings.Instance.profile.Version.OnlineUid);
        var req = new MessageWrap(userId, oppType);

        var save = Settings.Instance.CreateNetworkSave();
        req.Profile = new UserProfile(TMemoryBuffer.SerializeCompact(save));
        req.Profile.DeviceId = SocialHelper.instance.deviceId;
        req.Profile.Name = SocialHelper.instance.userName;
        req.Profile.SocialId = SessionInfo.Instance.SocialId();
        req.Env = env;
        req.SupportChampionship = new SupportChampionship(champID);
        req.SupportChampionship.ChampionshipNumber = 0;
        // Send passes an Env of 0, so the request always goes out with Env 1.
        req.Env |= 1;

        CoroutineStarter.StartCoroutine(tcpRequest.DoRequest(req, true, false, onResponse));
    }

    private static void onSupportResponse(byte[] data)
    {
        Debug.Log("ChampionshipSupportRequest.onSupportResponse ");

        try
        {
            var result = TMemoryBuffer.DeSerializeCompact<SupportChampionshipAnswer>(data);
            if (String.IsNullOrEmpty(result.RequestId))
            {
                Debug.LogError("ChampionshipSupportRequest.OnSupportAnswer  requestId is empty!");
            }
            else
            {
                var sd = Settings.Instance.profile.ServiceData;
                sd.RequestId = result.RequestId;
                sd.RequestTime = UnbiasedTime.Instance.Now().Ticks;
                Settings.Instance.SaveProfile();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        finally
        {
            // This runs on success, on an empty id and on a parse failure alike, so Send is
            // unblocked whatever the answer held.
            _isDone = true;
        }
    }
}
