/*
 * Coroutine versions of the save-service calls that send Thrift JSON over TWebGLUnityHttpClient
 * instead of a socket. Each call writes the request with the client's send_ method, then yields
 * while SendData runs. It reads the reply with recv_ only when the transport reports no error;
 * otherwise the result keeps its preset Fail. The callback always gets the result after the
 * transport is closed.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using com.selsario.services;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

public class JcSaveServiceManagerHTTP : JcSaveServiceManagerAbstract
{
	public static void Init()
	{
		if (_X509Certificate == null)
		{
			_X509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
		}

		// serverAddress is the same static field the socket manager fills, so whichever Init runs
		// first sets the address for both. This Init sets no port.
		if (string.IsNullOrEmpty(serverAddress))
		{
			serverAddress = JcSaveServiceSettings.ProductionServerHTTPUrl;
		}
	}
	
	public static IEnumerator PushSaveData(byte[] saveData, string accessToken, Action<SaveServiceResult> onResult)
	{
		var result = SaveServiceResult.Fail;

		TWebGLUnityHttpClient transport = new TWebGLUnityHttpClient(serverAddress);
		using (TJSONProtocol protocol = new TJSONProtocol(transport))
		{
			SaveService.Client client = new SaveService.Client(protocol);
			transport.Open();
	
			client.send_PushSaveData(saveData, accessToken);
			// recv_ decodes the reply only after this SendData coroutine has finished.
			yield return transport.SendData();

			JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () =>
			{
				result = client.recv_PushSaveData();
			});

			transport.Close();
		}

		onResult.SafetyInvoke(result);
	}

	public static IEnumerator PullSaveData(string accessToken, Action<PullSaveResponse> onResult)
	{
		var result = new PullSaveResponse { Result = SaveServiceResult.Fail };
		
		TWebGLUnityHttpClient transport = new TWebGLUnityHttpClient(serverAddress);
		using (TJSONProtocol protocol = new TJSONProtocol(transport))
		{
			SaveService.Client client = new SaveService.Client(protocol);
			transport.Open();

			client.send_PullSaveData(accessToken);
			yield return transport.SendData();

			JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () =>
			{
				result = client.recv_PullSaveData();
			});

			transport.Close();
		}

		onResult.SafetyInvoke(result);
	}
	
	public static IEnumerator GetMD5lastSave(string accessToken, Action<GetMD5Response> onResult)
	{
		var result = new GetMD5Response { Result = SaveServiceResult.Fail };
		
		TWebGLUnityHttpClient transport = new TWebGLUnityHttpClient(serverAddress);
		using (TJSONProtocol protocol = new TJSONProtocol(transport))
		{
			SaveService.Client client = new SaveService.Client(protocol);
			transport.Open();
			
			client.send_GetMD5LastSave(accessToken);

			yield return transport.SendData();

			JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => 
			{ 
				result = client.recv_GetMD5LastSave(); 
			});

			transport.Close();
		}

		onResult.SafetyInvoke(result);
	}
}
