/*
 * Turns blocking calls into coroutines. The call runs on a thread-pool thread while the coroutine
 * yields each frame until a finally block clears the loading flag. An exception is logged and
 * leaves the result at its default, and onComplete runs on the coroutine either way.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;
using Thrift;
using UnityEngine;

public abstract class JcServiceWorkerAbstract
{
	protected static IEnumerator SendBaseThroughTsocket<TResponse>(Func<TResponse> sendFunction, Action<TResponse> onComplete)
	{
		var loading = true;
		TResponse result = default(TResponse);
		ThreadPool.QueueUserWorkItem(threadContext =>
		{
			try
			{
				result = sendFunction();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				loading = false;
			}
		});

		while (loading)
		{
			yield return null;
		}

		onComplete.SafetyInvoke(result);
	}

	protected static IEnumerator SendThroughTWebGLHttp(Func<IEnumerator> sendFunction)
	{
		yield return sendFunction();
	}
}
