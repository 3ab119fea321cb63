/*
 * Synchronous Thrift client for the jackpot service over a plain TCP socket using the binary
 * protocol. Init loads the certificate and falls back to the production address and port when none
 * is set; GetJackpotInfo then uses those shared fields.
 */
using com.selsario.services;
using System;
using System.Net.Sockets;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Assets.Scripts.Network.JcJackpotService.Extensions;

public class JcJackpotServiceManager : JcJackpotServiceManagerAbstract
{
    public static void Init()
    {
        if (_X509Certificate == null)
        {
            _X509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(JcJackpotServiceSettings.GetRSAB64PublicKey()));
        }

		if (string.IsNullOrEmpty(serverAddress))
		{
			serverAddress = JcJackpotServiceSettings.ProductionServerUrl;
			serverPort = JcJackpotServiceSettings.ProductionServerPort;
		}
    }

    #region PUBLIC
    public static JackpotServiceInfoResponse GetJackpotInfo(string accessToken)
    {
        // Starts as Fail so that any exception leaves a failure result rather than null.
        JackpotServiceInfoResponse result = new JackpotServiceInfoResponse()
        {
            Result = JackpotServiceResult.Fail
        };

        TTransport transport = new TSocket(serverAddress, serverPort, timeOut);

        try
        {
            using (TProtocol protocol = new TBinaryProtocol(transport))
            {
                JackpotService.Client client = new JackpotService.Client(protocol);
                transport.Open();
                result = client.GetJackpotInfo(accessToken);
            }
        }
        catch (SocketException se)
        {
            // Connection-level socket errors become ConnectionError; other socket errors become
            // Fail.
            result.Result = se.SocketErrorCode.ToJackpotServiceResult();
            Debug.LogError(se);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
        finally
        {
            // Runs on success and failure alike, so the socket is closed even when Open or the
            // call throws.
            transport.Close();
        }

        return result;
    }
    #endregion
}
