/*
 * Runs each socket save-service call through the base class's thread-pool helper, so the blocking
 * request does not stall the frame. Send calls Init before every request; Init only fills empty
 * fields, so repeating it changes nothing once they are set. The callback gets the result on the
 * coroutine after the worker thread finishes.
 */
using System;
using System.Collections;
using com.selsario.services;
using UnityEngine;

public class JcSaveServiceWorker : JcServiceWorkerAbstract
{
	public static void Init()
	{
		JcSaveServiceManager.Init();
	}

	private static IEnumerator Send<TResponse>(Func<TResponse> sendFunction, Action<TResponse> onComplete)
	{
		Init();
		yield return SendBaseThroughTsocket(sendFunction, onComplete);
	}

	public static IEnumerator PushSaveData(byte[] saveData, string accessToken, Action<SaveServiceResult> onPush)
	{
		yield return Send(() => JcSaveServiceManager.PushSaveData(saveData, accessToken), onPush);	
	}

	public static IEnumerator PullSaveData(string accessToken, Action<PullSaveResponse> onPull)
	{
		yield return Send(() => JcSaveServiceManager.PullSaveData(accessToken), onPull);
	}

	public static IEnumerator GetMD5lastSave(string accessToken, Action<GetMD5Response> onComplete)
	{
		yield return Send(() => JcSaveServiceManager.GetMD5lastSave(accessToken), onComplete);
	}
}
