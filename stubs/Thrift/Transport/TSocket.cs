// Stand-in for the Apache Thrift C# runtime (synchronous API): TSocket, a transport over a real TCP connection
// to host:port; the timeout (ms) bounds the connect and every send/receive. Writes are buffered until Flush.
using System;
using System.IO;
using System.Net.Sockets;

namespace Thrift.Transport
{
    public class TSocket : TStreamTransport
    {
        private TcpClient client;
        private readonly string host;
        private readonly int port;
        private readonly int timeout;

        public TSocket(string host, int port, int timeout)
        {
            this.host = host;
            this.port = port;
            this.timeout = timeout;
        }

        public override bool IsOpen { get { return client != null && client.Connected; } }

        public override void Open()
        {
            if (IsOpen) throw new TTransportException(TTransportException.ExceptionType.AlreadyOpen, "Socket already connected");
            if (string.IsNullOrEmpty(host)) throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot open null host");
            if (port <= 0) throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot open without port");
            client = new TcpClient { NoDelay = true, ReceiveTimeout = timeout, SendTimeout = timeout };
            IAsyncResult connecting = client.BeginConnect(host, port, null, null);
            if (timeout > 0 && !connecting.AsyncWaitHandle.WaitOne(timeout))
            {
                client.Close();
                client = null;
                throw new TTransportException(TTransportException.ExceptionType.TimedOut, "Connect timed out");
            }
            try { client.EndConnect(connecting); }
            catch { client.Close(); client = null; throw; }
            NetworkStream net = client.GetStream();
            // Both directions get a BufferedStream here, so bytes leave only on Flush; the Thrift
            // runtime's TSocket uses the bare NetworkStream and leaves buffering to a
            // TBufferedTransport wrapped around it.
            inputStream = new BufferedStream(net);
            outputStream = new BufferedStream(net);
        }

        public override void Close()
        {
            base.Close();
            if (client != null) { client.Close(); client = null; }
        }
    }
}
