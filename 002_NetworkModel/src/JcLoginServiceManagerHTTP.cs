/*
 * Runs the login service's Thrift calls over HTTP as Unity coroutines, using a JSON protocol.
 * Every request follows the same path: InitSocket makes a new transport and stores it in the
 * static _socket, InitProtocol wraps it and opens _socket, and the generated client's send_ method
 * writes the call. The coroutine then yields on SendData and lets JcTWebGLHTTPUtil read the reply
 * through the matching recv_ method, with Disconnect handed in as well. It then closes the
 * transport and passes the result to the callback. Because _socket and _protocol are static, a
 * Disconnect call tears down whatever transport was created most recently.
 */
using System;
using System.Collections;
using com.selsario.services;
using Thrift.Protocol;
using UnityEngine;

public class JcLoginServiceManagerHTTP : JcLoginServiceManagerAbstract
{
    /// <summary>
    /// Holds the transport made by the latest InitSocket call; InitProtocol opens it, and
    /// Disconnect closes, disposes and clears it.
    /// </summary>
    private static Thrift.Transport.TWebGLUnityHttpClient _socket;
    
    public JcLoginServiceManagerHTTP()
    {
    }

    /// <summary>
    /// Builds the certificate from the base64 public key setting only once; later calls keep the
    /// first instance until the field is cleared.
    /// </summary>
    public static void Init()
    {
        if (_X509Certificate == null)
        {
            _X509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
        }
    }

    /// <summary>
    /// Always uses the production HTTP URL, so these calls never reach the develop server
    /// configured in JcLoginServiceSettings.
    /// </summary>
    protected static string serverAddress
    {
        get { return JcLoginServiceSettings.ProductionServerHTTPUrl; }
    }

    protected static long clientVersion
    {
        get { return JcLoginServiceSettings.ProductionClientVersion; }
    }

    #region Methods

    /// <summary>
    /// The password goes out as ComputeHash(password), never as plain text. The callback gets
    /// FailResponse unless ProcessSocketResponseData runs the receive lambda that replaces it.
    /// </summary>
    public static IEnumerator Login(string username, string password, Action<LoginServiceResponse> onResult)
    {
        var response = FailResponse;
        var transport = InitSocket();
        using (var protocol = InitProtocol(transport))
        {
            LoginService.Client client = InitClient(protocol);
            client.send_Login(username, ComputeHash(password), clientVersion);
            // Control returns to Unity here until the HTTP exchange started by SendData finishes,
            // so the caller must run this method with StartCoroutine.
            yield return transport.SendData();
            // Disconnect is passed along so the shared socket, protocol and client can be released
            // from inside the response handling.
            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => { response = client.recv_Login(); }, Disconnect);
            transport.Close();
        }

        onResult.SafetyInvoke(response);
    }

    /// <summary>
    /// Both the new and the previous password are hashed before the transport is created. This call
    /// sends the access token instead of the client version.
    /// </summary>
    public static IEnumerator ChangeUserNameOrPassword(string newLogin, string newPassword, string lastPasswod, string nickName, string accessToken, Action<LoginServiceResponse> onResult)
    {
        var md5PasswordNew = ComputeHash(newPassword);
        var md5PasswordLast = ComputeHash(lastPasswod);
        var response = FailResponse;
        var transport = InitSocket();
        using (var protocol = InitProtocol(transport))
        {
            LoginService.Client client = InitClient(protocol);
            client.send_ChangeUserNameOrPassword(newLogin, md5PasswordNew, md5PasswordLast, nickName, accessToken);
            yield return transport.SendData();
            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => { response = client.recv_ChangeUserNameOrPassword(); }, Disconnect);
            transport.Close();
        }

        onResult.SafetyInvoke(response);
    }

    /// <summary>
    /// Sends the hashed password together with the production client version and the nickname; the
    /// callback gets FailResponse unless a reply is decoded.
    /// </summary>
    public static IEnumerator Registration(string userName, string password, string nickName, Action<LoginServiceResponse> onResult)
    {
        var md5Password = ComputeHash(password);
        var response = FailResponse;
        var transport = InitSocket();
        using (var protocol = InitProtocol(transport))
        {
            LoginService.Client client = InitClient(protocol);
            client.send_Registration(userName, md5Password, clientVersion, nickName);
            yield return transport.SendData();
            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => { response = client.recv_Registration(); }, Disconnect);
            transport.Close();
        }

        onResult.SafetyInvoke(response);
    }

    /// <summary>
    /// Sends only the user name and the hashed password; the result path is the same as in Login.
    /// </summary>
    public static IEnumerator ReserveUserName(string userName, string password, Action<LoginServiceResponse> onResult)
    {
        var md5Password = ComputeHash(password);
        var response = FailResponse;
        var transport = InitSocket();
        using (var protocol = InitProtocol(transport))
        {
            LoginService.Client client = InitClient(protocol);
            client.send_ReserveUserName(userName, md5Password);
            yield return transport.SendData();
            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => { response = client.recv_ReserveUserName(); }, Disconnect);
            transport.Close();
        }

        onResult.SafetyInvoke(response);
    }

    /// <summary>
    /// Mirrors ReserveUserName but calls the release endpoint.
    /// </summary>
    public static IEnumerator ReleaseUserName(string userName, string password, Action<LoginServiceResponse> onResult)
    {
        var md5Password = ComputeHash(password);
        var response = FailResponse;
        var transport = InitSocket();
        using (var protocol = InitProtocol(transport))
        {
            LoginService.Client client = InitClient(protocol);
            client.send_ReleaseUserName(userName, md5Password);
            yield return transport.SendData();
            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => { response = client.recv_ReleaseUserName(); }, Disconnect);
            transport.Close();
        }

        onResult.SafetyInvoke(response);
    }

    /// <summary>
    /// The callback reports false unless recv_PingHTTP runs and returns true, so an unread reply
    /// counts as not connected.
    /// </summary>
    public static IEnumerator Ping(string accessToken, Action<bool> onResult)
    {
        bool response = false;
        Thrift.Transport.TWebGLUnityHttpClient transport = InitSocket();
        using (Thrift.Protocol.TProtocol protocol = InitProtocol(transport))
        {
            LoginService.Client client = InitClient(protocol);
            client.send_PingHTTP(accessToken);
            yield return transport.SendData();
            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => { response = client.recv_PingHTTP(); }, Disconnect);
            transport.Close();
        }
        onResult.SafetyInvoke(response);
    }
    
    /// <summary>
    /// Unlike the other calls this one defaults to null rather than FailResponse, so onResult must
    /// handle a null PingResponse.
    /// </summary>
    public static IEnumerator PingV2(string accessToken, Action<PingResponse> onResult)
    {
        PingResponse response = null;
        Thrift.Transport.TWebGLUnityHttpClient transport = InitSocket();
        using (Thrift.Protocol.TProtocol protocol = InitProtocol(transport))
        {
            LoginService.Client client = InitClient(protocol);
            client.send_PingHTTPV2(accessToken);
            yield return transport.SendData();
            JcTWebGLHTTPUtil.ProcessSocketResponseData(transport, () => { response = client.recv_PingHTTPV2(); }, Disconnect);
            transport.Close();
        }
        onResult.SafetyInvoke(response);
    }
    #endregion

    #region Init

    /// <summary>
    /// Each call creates a new transport and overwrites _socket; the previous one is not closed
    /// here.
    /// </summary>
    public static Thrift.Transport.TWebGLUnityHttpClient InitSocket()
    {
        _socket = new Thrift.Transport.TWebGLUnityHttpClient(serverAddress);
        return _socket;
    }
    
    
    /// <summary>
    /// Opens _socket, not the transport argument, so it must run right after InitSocket while both
    /// refer to the same object.
    /// </summary>
    private static Thrift.Protocol.TProtocol InitProtocol(Thrift.Transport.TTransport transport)
    {
         _protocol = new TJSONProtocol(transport);
        _socket.Open();
        return _protocol;
    }

    #endregion

    #region Disconect

    /// <summary>
    /// Each field is checked for null, closed or disposed, and then cleared, so repeated calls are
    /// harmless; the next request builds fresh objects.
    /// </summary>
    public static void Disconnect()
    {
        if (_socket != null)
        {
            _socket.Close();
            _socket.Dispose();
            _socket = null;
        }

        if (_protocol != null)
        {
            _protocol.Dispose();
            _protocol = null;
        }

        if (_client != null)
        {
            _client.Dispose();
            _client = null;
        }
    }

    #endregion
}
