/*
 * Makes blocking Thrift calls to the save service over a TSocket with the binary protocol. Each
 * push, pull or last-save MD5 request opens a new connection and closes it afterwards. Init must
 * run first: it caches the certificate and fills the shared address and port from the production
 * settings, but only while no address is set. The calls return a value instead of throwing: a
 * SocketException's error code is mapped to a SaveServiceResult, and any other exception is logged
 * while the result stays Fail. JcSaveServiceWorker runs these methods on pool threads because they
 * block while waiting on the socket.
 */
using System;
using System.Net.Sockets;
using com.selsario.services;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

public class JcSaveServiceManager : JcSaveServiceManagerAbstract
{
	public static void Init()
	{
		if (_X509Certificate == null)
		{
			_X509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
		}

		if (string.IsNullOrEmpty(serverAddress))
		{
			serverAddress = JcSaveServiceSettings.ProductionServerUrl;
			serverPort = JcSaveServiceSettings.ProductionServerPort;
		}
	}
	
	public static SaveServiceResult PushSaveData(byte[] saveData, string accessToken)
	{
		SaveServiceResult result = SaveServiceResult.Fail;
		try
		{
			TTransport transport = new TSocket(serverAddress, serverPort, timeOut);
			using (TProtocol protocol = new TBinaryProtocol(transport))
			{
				SaveService.Client client = new SaveService.Client(protocol);
				transport.Open();
				{
					result = client.PushSaveData(saveData, accessToken);
				}

				transport.Close();
			}
		}
		catch (SocketException e)
		{
			result = e.SocketErrorCode.ToSaveServiceResult();
			Debug.LogError(e);
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}

		return result;
	}

	public static PullSaveResponse PullSaveData(string accessToken)
	{
		// The response starts as Fail, so if the call throws before returning, the caller still
		// gets an object whose Result shows the failure.
		var response = new PullSaveResponse { Result = SaveServiceResult.Fail };
		try
		{
			TTransport transport = new TSocket(serverAddress, serverPort, timeOut);
			using (TProtocol protocol = new TBinaryProtocol(transport))
			{
				SaveService.Client client = new SaveService.Client(protocol);
				transport.Open();
				{
					response = client.PullSaveData(accessToken);
				}

				transport.Close();
			}
		}
		catch (SocketException e)
		{
			response.Result = e.SocketErrorCode.ToSaveServiceResult();
			Debug.LogError(e);
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}

		return response;
	}

	public static GetMD5Response GetMD5lastSave(string accessToken)
	{
		var response = new GetMD5Response { Result = SaveServiceResult.Fail };

		try
		{
			TTransport transport = new TSocket(serverAddress, serverPort, timeOut);
			using (TProtocol protocol = new TBinaryProtocol(transport))
			{
				SaveService.Client client = new SaveService.Client(protocol);
				transport.Open();
				{
					response = client.GetMD5LastSave(accessToken);
				}

				transport.Close();
			}
		}
		catch (SocketException e)
		{
			response.Result = e.SocketErrorCode.ToSaveServiceResult();
			Debug.LogError(e);
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
		}

		return response;
	}
}
