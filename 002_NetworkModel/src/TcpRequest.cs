/*
 * Sends length-prefixed byte messages over TCP and can read a length-prefixed reply, doing the
 * blocking socket work on a background thread. DoRequest starts SendWorker on a new thread, yields
 * each frame until the thread ends, logs any error and passes the reply to the callback. With
 * leaveConnection the connection is kept in fields and reused under a lock; otherwise each request
 * opens and closes its own connection.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Object = UnityEngine.Object;


public class TcpRequest
{
    #region SUB CLASSES
    /// <summary>
    /// Receives the reply bytes, or null when the request failed.
    /// </summary>
    public delegate void OnResponse(byte[] answer);

    public class RequestResult
    {
        public byte[] response = null;
        public string Error = null;
        public Exception reason;
    }
    #endregion
    
    #region VARIABLES
    private bool requestInProgress = false;
    private string addr;
    private int port;
    
    private TcpClient mClient;
    private NetworkStream mStream;
    private readonly object mConnLock = new object();
    #endregion
    
    #region CONSTRUCTORS
    public TcpRequest(string addr, int port)
    {
        this.port = port;
        this.addr = addr;
    }
    #endregion
    #region METHODS
    /// <summary>
    /// A frame is a 4-byte big-endian length followed by the payload. For example, 300 bytes are
    /// prefixed by 00 00 01 2C, and the return value is 304.
    /// </summary>
    private int DoWrite(byte[] data, NetworkStream stream)
    {
        var enc = data;
        var dats = BitConverter.GetBytes(enc.Length);
        // BitConverter uses machine byte order, so on little-endian machines the bytes are
        // reversed to big-endian.
        if (BitConverter.IsLittleEndian)
            Array.Reverse(dats);
        stream.Write(dats, 0, 4);
        stream.Write(enc, 0, enc.Length);
        return 4 + enc.Length;
    }

    /// <summary>
    /// Returns only once exactly len bytes have been read; throws if the connection closes first.
    /// </summary>
    private byte[] ReadBuff(NetworkStream stream, int len)
    {
        byte[] rArr = new byte[len];
        int readed = 0;
        while (readed < len)
        {
            int n = stream.Read(rArr, readed, len - readed);
            if (n == 0)
                throw new Exception("Connection closed");
            readed += n;
            // Waits briefly before retrying when only part of the data has arrived.
            if (readed < len)
                Thread.Sleep(10);
        }
        return rArr;
    }

    private byte[] ReadAnswer(NetworkStream stream)
    {
        var dats = ReadBuff(stream, 4);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(dats);
        int len = BitConverter.ToInt32(dats, 0);
        // Rejects negative lengths and anything over 1 MiB (1048576 bytes) before allocating the
        // buffer.
        if (len < 0 || len > 1024 * 1024)
            throw new Exception("Invalid answer");
        return ReadBuff(stream, len);
    }

    private RequestResult SendWorker(byte[] data, bool waitForAnswer, string addr = "localhost", int port = 159, bool leaveConnection = false)
    {
        var result = new RequestResult();
        TcpClient client = null;
        NetworkStream stream = null;
        
        if (leaveConnection)
        {
            // The lock is held for the whole exchange, so concurrent persistent requests cannot
            // interleave frames on the shared stream.
            Monitor.Enter(mConnLock);
            client = mClient;
            stream = mStream;
        }
        
        try
        {
            // Reconnects when there is no stored connection or it is no longer usable; new
            // connections are stored only in persistent mode.
            if(client == null || !client.Connected || !stream.CanWrite)
            {
                client = new TcpClient(addr, port);
                stream = client.GetStream();
                
                if (leaveConnection)
                {
                    mClient = client;
                    mStream =  stream;
                }
            }
            
            DoWrite(data, stream);
            stream.Flush();

            if (waitForAnswer)
            {
                result.response = ReadAnswer(stream);
            }
        }
        catch (SocketException e)
        {
            result.Error = "SocketException";
            result.reason = e;
        }
        catch (Exception e)
        {
            result.Error = "Exception";
            result.reason = e;
        }
        
        // Non-persistent requests close their connection here; persistent ones keep it open for
        // the next call.
        if (!leaveConnection)
        {
            if (client != null) client.Close();
            if (stream != null) stream.Close();
        }
        else
        {
            Monitor.Exit(mConnLock);
        }
       
        return result;
    }

    public IEnumerator DoRequest(TAbstractBase data, bool waitForAnswer, bool leaveConnection, OnResponse onResponse = null)
    {
        return DoRequest(TMemoryBuffer.SerializeCompact(data), waitForAnswer, leaveConnection, onResponse);
    }

    public IEnumerator DoRequest(byte[] data, bool waitForAnswer, bool leaveConnection, OnResponse onResponse = null)
    {
        RequestResult result = null;
        Action worker = () =>
        {
            var res = SendWorker(data, waitForAnswer, addr, port,  leaveConnection);
            result = res;
        };
        
        var oThread = new Thread(new ThreadStart(worker));
        oThread.Start();
        
        // Wait for thread
        do
        {
            yield return null;
        } while (oThread.IsAlive);
        
        // This runs on the main thread after the worker has finished, so result is read only once
        // the thread no longer writes it.
        try
        {
            if (result.Error != null)
                Debug.LogException(result.reason);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        
        // The callback runs only for requests that wait for an answer.
        if (waitForAnswer && onResponse != null)
            onResponse(result.response);
    }
    #endregion
}
