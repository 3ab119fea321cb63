/*
 * Coroutine-based variant of the jackpot client that sends Thrift JSON messages through a WebGL
 * HTTP transport instead of a socket. Init sets the certificate, and sets the production HTTP URL
 * when no address is set; no port is used.
 */
using com.selsario.services;
using System;
using System.Net.Sockets;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using System.Collections;
using JetBrains.Annotations;

public class JcJackpotServiceManagerHTTP : JcJackpotServiceManagerAbstract
{
    // methods
    #region PUBLIC
    public static void Init()
    {
        if (_X509Certificate == null)
        {
            _X509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(JcJackpotServiceSettings.GetRSAB64PublicKey()));
        }
		
		if (string.IsNullOrEmpty(serverAddress))
		{
			serverAddress = JcJackpotServiceSettings.ProductionServerHTTPUrl;
		}
    }

    public static IEnumerator GetJackpotInfo(string accessToken, Action<JackpotServiceInfoResponse> onResult)
    {
        // Stays Fail unless the response handler runs the receive callback.
        JackpotServiceInfoResponse result = new JackpotServiceInfoResponse()
        {
            Result = JackpotServiceResult.Fail
        };
        
        TWebGLUnityHttpClient transport = new TWebGLUnityHttpClient(serverAddress);

        using (TProtocol protocol = new TJSONProtocol(transport))
        {
            JackpotService.Client client = new com.selsario.services.JackpotService.Client(protocol);
            transport.Open();
            // The request is serialized by send_, transmitted by the yielded SendData, and the
            // reply is decoded by recv_ inside the handler, so these three steps must stay in this
            // order.
            client.send_GetJackpotInfo(accessToken);
            
            yield return transport.SendData();

            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport,
                () =>
                {
                    result = client.recv_GetJackpotInfo();
                },
                null
            );
        }

        onResult.SafetyInvoke(result);
    }
    #endregion
}
