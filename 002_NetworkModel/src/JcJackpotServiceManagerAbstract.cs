/*
 * Shared static state for the jackpot service managers: the connection timeout, the server address
 * and port, a cached certificate and a certificate validation callback.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

public abstract class JcJackpotServiceManagerAbstract
{
    /// <summary>
    /// Timeout in milliseconds, passed to the Thrift socket.
    /// </summary>
    protected static int timeOut = 15000;
    protected static X509Certificate2 _X509Certificate;
    protected static X509Certificate2 X509Certificate
    {
        get
        {
            if (_X509Certificate == null)
            {
                _X509Certificate = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
            }

            return _X509Certificate;
        }
    }

    protected static string serverAddress;
	protected static int serverPort;

    /// <summary>
    /// Accepts when validation reported no errors. Otherwise it accepts only a presented
    /// certificate whose raw data equals the one built from the jackpot settings key.
    /// </summary>
    protected static bool AcceptSert(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
        {
            return true;
        }

        X509Certificate2 serverCertivicate = new X509Certificate2(Convert.FromBase64String(JcJackpotServiceSettings.GetRSAB64PublicKey()));
		return certificate != null && serverCertivicate.GetRawCertDataString() == certificate.GetRawCertDataString();
    }
}
