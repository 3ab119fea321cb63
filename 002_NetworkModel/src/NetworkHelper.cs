/*
 * Tracks whether the internet is reachable by combining the platform reachability flag with the
 * result of a ping check that runs as a coroutine, started by either UpdateStatus or
 * InternetCheck.
 */
using System.Collections;
using UnityEngine;

public class NetworkHelper : MonoBehaviour
{
    static bool _internetReachability = false;
    public static bool internetReachability
    {
        // True only when the platform reports a network and the last ping finished in time. It
        // stays false until a check succeeds.
        get { return UnityEngine.Application.internetReachability != NetworkReachability.NotReachable && _internetReachability; }
        private set { _internetReachability = value; }
    }

    private static float maxPingTime = 2.0f;
    private static string pingAddress { get { return JcLoginServiceSettings.PingAddress; } }

    public static void UpdateStatus()
    {
        CoroutineStarter.StartCoroutine(_InternetCheck(null));
    }

    public static void InternetCheck(System.Action<bool> resultHandler)
    {
        CoroutineStarter.StartCoroutine(_InternetCheck(resultHandler));
    }

    private static IEnumerator _InternetCheck(System.Action<bool> resultHandler)
    {
        if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
        {
            internetReachability = false;
            if (resultHandler != null) resultHandler(false);
            yield break;
        }

        float elapsed = 0;
        Ping ping = new Ping(pingAddress);
        // Waits at most maxPingTime seconds of unscaled time, so time scale cannot stall it. A
        // ping still running at that point counts as offline.
        while (!ping.isDone && elapsed < maxPingTime)
        {
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        internetReachability = ping.isDone;
        if (resultHandler != null) resultHandler(ping.isDone);
    }
}
