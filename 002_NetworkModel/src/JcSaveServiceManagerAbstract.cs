/*
 * Holds the static state that both save-service managers share: a lazily decoded certificate, the
 * server address and port, and a timeout of 3000. Because these fields live on this base class,
 * both subclasses read and write the same values.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public abstract class JcSaveServiceManagerAbstract
{
	protected static X509Certificate2 _X509Certificate;
	protected static X509Certificate2 X509Certificate
	{
		get
		{
			if (_X509Certificate == null)
			{
				_X509Certificate = new X509Certificate2(System.Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
			}

			return _X509Certificate;
		}
	}

	/// <summary>
	/// Matches the RemoteCertificateValidationCallback signature. It accepts when no policy errors
	/// are reported, and otherwise only when the presented certificate's raw data equals the
	/// configured one.
	/// </summary>
	protected static bool AcceptSert(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
		if (sslPolicyErrors == SslPolicyErrors.None)
		{
			return true;
		}

		X509Certificate2 pem = new X509Certificate2(System.Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
		return certificate != null && pem.GetRawCertDataString() == certificate.GetRawCertDataString();
	}

	protected static string serverAddress;
	protected static int serverPort;
	protected static int timeOut = 3000;
}
