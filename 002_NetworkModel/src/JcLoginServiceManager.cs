/*
 * Performs the login-service calls synchronously over a Thrift binary protocol on one TCP socket,
 * kept in static fields. Each call gets the cached socket, the cached protocol and a newly built
 * client, then sends the request with hashed passwords. Any exception tears down the socket,
 * protocol and client through Disconnect, so the next call reconnects from scratch. The caller
 * receives the server's response or, on failure, a Fail response; for socket errors that response
 * carries the socket error code mapped to a login result.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using System.Net.Sockets;
using System.Net.Security;
using com.selsario.services;

public class JcLoginServiceManager : JcLoginServiceManagerAbstract
{
    #region Init
    /// <summary>
    /// Created by InitSocket and cleared by Disconnect. It is opened only when the protocol is
    /// first created.
    /// </summary>
    static TSocket _socket;

    /// <summary>
    /// Builds the certificate from the Base64 public key in the settings, only if none is loaded
    /// yet.
    /// </summary>
    public static void Init()
    {
        if (_X509Certificate == null)
        {
            _X509Certificate = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
        }
    }
    #endregion

    #region static abstract
    protected static string serverAddress
    {
        get { return JcLoginServiceSettings.ProductionServerUrl; }
    }
    protected static int serverPort
    {
        get { return JcLoginServiceSettings.ProductionServerPort; }
    }
    protected static long clientVersion
    {
        get { return JcLoginServiceSettings.ProductionClientVersion; }
    }
    #endregion

    #region Login
    /// <summary>
    /// The password is hashed with ComputeHash before being sent, together with the production
    /// client version.
    /// </summary>
    public static LoginServiceResponse Login(string username, string password)
    {
        LoginServiceResponse loginResponse = FailResponse;
        try
        {
            var sock = InitSocket();
            var protocol = InitProtocol(sock);
            var client = InitClient(protocol);

            loginResponse = client.Login(username, ComputeHash(password), clientVersion);
        }
        catch (SocketException socketException)
        {
            // The socket error code is turned into a LoginServiceResult so callers can tell
            // connection problems apart from a generic Fail.
            loginResponse.LoginResult = socketException.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(socketException);
        }
        catch (Exception exception)
        {
            Disconnect();
            Debug.LogError(exception);
        }
        return loginResponse;
    }
    #endregion

    #region Change UserName Or Password
    /// <summary>
    /// Both the new and the previous password are hashed before sending. The access token and
    /// nickname are passed through unchanged.
    /// </summary>
    public static LoginServiceResponse ChangeUserNameOrPassword(string newLogin, string newPassword, string lastPasswod, string nickName, string accessToken)
    {
        var newPasswordHash = ComputeHash(newPassword);
        var lastPasswodHash = ComputeHash(lastPasswod);
        
        LoginServiceResponse response = FailResponse;
        try
        {
            var sock = InitSocket();
            var protocol = InitProtocol(sock);
            var client = InitClient(protocol);
            response = client.ChangeUserNameOrPassword(newLogin, newPasswordHash, lastPasswodHash, nickName, accessToken);
        }
        catch (SocketException socketException)
        {
            response.LoginResult = socketException.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(socketException);
        }
        catch (Exception exception)
        {
            Disconnect();
            Debug.LogError(exception);
        }
        return response;
    }
    #endregion
    
    #region Registration
    public static LoginServiceResponse Registration(string userName, string password, string nickName)
    {
        string passwordHash = ComputeHash(password);
        LoginServiceResponse loginResponse = FailResponse;
        try
        {
            var sock = InitSocket();
            var protocol = InitProtocol(sock);
            var client = InitClient(protocol);

            // The lock is taken on the client instance that was just built for this call.
            lock (client)
            {
                loginResponse = client.Registration(userName, passwordHash, clientVersion, nickName);
            }
        }
        catch (SocketException socketException)
        {
            loginResponse.LoginResult = socketException.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(socketException);
        }
        catch (Exception exception)
        {
            Disconnect();
            Debug.LogError(exception);
        }
        return loginResponse;
    }
    #endregion

    #region ReserveUserName
    public static LoginServiceResponse ReserveUserName(string userName, string password)
    {
        string passwordHash = ComputeHash(password);
        LoginServiceResponse response = FailResponse;
        try
        {
            var sock = InitSocket();
            var protocol = InitProtocol(sock);
            var client = InitClient(protocol);
            lock (client)
            {
                response = client.ReserveUserName(userName, passwordHash);
            }
        }
        catch (SocketException socketException)
        {
            response.LoginResult = socketException.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(socketException);
        }
        catch (Exception exception)
        {
            Disconnect();
            Debug.LogError(exception);
        }
        return response;
    }

    /// <summary>
    /// Uses the same hashing and error handling as ReserveUserName. The server is given the login
    /// and hashed password that were used when the name was reserved.
    /// </summary>
    public static LoginServiceResponse ReleaseUserName(string userName, string password)
    {
        string passwordHash = ComputeHash(password);
        LoginServiceResponse response = FailResponse;
        try
        {
            var sock = InitSocket();
            var protocol = InitProtocol(sock);
            var client = InitClient(protocol);
            lock (client)
            {
                response = client.ReleaseUserName(userName, passwordHash);
            }
        }
        catch (SocketException socketException)
        {
            response.LoginResult = socketException.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(socketException);
        }
        catch (Exception exception)
        {
            Disconnect();
            Debug.LogError(exception);
        }
        return response;
    }
    #endregion

    /// <summary>
    /// Uses the client left by an earlier request instead of building one. After Disconnect,
    /// _client is null, so the lock throws; that lands in the catch and the method returns null.
    /// </summary>
    public static PingResponse PingV2()
    {
        PingResponse response = null;
        try
        {
            lock (_client)
            {
                response = _client.PingV2();
            }
        }
        catch (Exception exception)
        {
            Disconnect();
            Debug.LogError(exception);
        }

        return response;
    }

    #region Connection utils
    /// <summary>
    /// Reuses one socket with the production address, port and the shared timeout until Disconnect
    /// clears it.
    /// </summary>
    public static TSocket InitSocket()
    {
        if (_socket == null)
        {
            _socket = new TSocket(serverAddress, serverPort, timeOut);
        }
        return _socket;
    }

    /// <summary>
    /// The socket is opened only when the protocol is first created. Later calls reuse the open
    /// connection until Disconnect nulls both.
    /// </summary>
    static TProtocol InitProtocol(TTransport transport)
    {
        if (_protocol == null)
        {
            _protocol = new TBinaryProtocol(transport);
            _socket.Open();
        }
        return _protocol;
    }

    /// <summary>
    /// Closes and disposes the socket, protocol and client in that order and nulls each field. Any
    /// later call rebuilds all three. It does nothing for fields that are already null.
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
