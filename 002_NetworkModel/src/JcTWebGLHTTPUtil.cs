/*
 * Routes a finished HTTP transport: a non-empty Error is logged and only the optional failure
 * callback runs; otherwise the success callback runs.
 */
using System;
using Thrift.Transport;
using UnityEngine;

public static class JcTWebGLHTTPUtil
{
	public static void ProcessSocketResponseData(TWebGLUnityHttpClient socket, Action onSuccessSend, Action onFailSend = null)
	{
		if (!string.IsNullOrEmpty(socket.Error))
		{
			Debug.LogError(socket.Error);
            onFailSend.SafetyInvoke();
            return;
		}

        onSuccessSend.SafetyInvoke();
	}
}
