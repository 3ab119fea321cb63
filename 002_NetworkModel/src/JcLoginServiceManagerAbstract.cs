/*
 * Holds the shared connection state, timeout, salted password hashing and certificate check for
 * the login service. JcLoginServiceManager builds on these.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Thrift.Collections;
using System.Net.Sockets;
using System.Net.Security;
using com.selsario.services;

public class JcLoginServiceManagerAbstract
{

    #region parameters 
    protected static TProtocol _protocol;
    protected static LoginService.Client _client;
    protected static int timeOut = 15000;
    /// <summary>
    /// Returned when a request fails before the server answers.
    /// </summary>
    protected static readonly LoginServiceResponse FailResponse = new LoginServiceResponse { LoginResult = LoginServiceResult.Fail };
    #endregion

    #region Security
    protected static X509Certificate2 _X509Certificate;

    protected const string MD5Salt = "SALT_PLACEHOLDER";

    private static X509Certificate2 X509Certificate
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

    public static string ComputeHash(string value)
    {
        return JcSaveServiceHashWithSalt.ComputeHash(value, MD5Salt);
    }

    /// <summary>
    /// Accepts a certificate with no policy errors. Otherwise it accepts one only when its raw data
    /// matches the certificate built from the configured public key.
    /// </summary>
    protected static bool AcceptSert(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
        {
            return true;
        }
        var cert = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
        var result = certificate != null && Convert.ToBase64String(cert.GetRawCertData()) == Convert.ToBase64String(certificate.GetRawCertData());
        return result;
    }
    #endregion

    #region Connection utils
    /// <summary>
    /// Builds a new client each call and stores it in _client, replacing the previous client, which
    /// PingV2 then uses.
    /// </summary>
    protected static LoginService.Client InitClient(TProtocol protocol)
    {
        _client = new LoginService.Client(protocol);
        return _client;
    }
    #endregion
}
