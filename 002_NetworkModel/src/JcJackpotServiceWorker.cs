/*
 * Entry point for jackpot requests. Each call re-runs the manager's Init and hands a deferred
 * manager call, along with onComplete, to the base class's socket sending routine.
 */
using System;
using System.Collections;
using com.selsario.services;

public class JcJackpotServiceWorker : JcServiceWorkerAbstract
{
    public static void Init()
    {
        JcJackpotServiceManager.Init();
    }

    private static IEnumerator Send<TResponse>(Func<TResponse> sendFunction, Action<TResponse> onComplete)
    {
        Init();

        yield return SendBaseThroughTsocket(sendFunction, onComplete);
    }

    public static IEnumerator GetJakpotInfo(string accessToken, Action<JackpotServiceInfoResponse> onComplete)
    {
        yield return Send(() =>
        {
            return JcJackpotServiceManager.GetJackpotInfo(accessToken);
        }, onComplete);
    }
}
