// Stand-in for the Apache Thrift C# runtime (synchronous API): THttpClient, a transport that collects the written
// request and, on Flush, POSTs it to the Uri (application/x-thrift); reads then come from the response body.
using System;
using System.IO;
using System.Net;

namespace Thrift.Transport
{
    public class THttpClient : TTransport
    {
        private readonly Uri uri;
        private MemoryStream outputStream = new MemoryStream();
        private Stream inputStream;

        public THttpClient(Uri u) { uri = u; }

        public override bool IsOpen { get { return true; } }
        public override void Open() { }

        public override void Close()
        {
            if (inputStream != null) { inputStream.Close(); inputStream = null; }
            outputStream = new MemoryStream();
        }

        public override int Read(byte[] buf, int off, int len)
        {
            if (inputStream == null) throw new TTransportException(TTransportException.ExceptionType.NotOpen, "No request has been sent");
            return inputStream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len) { outputStream.Write(buf, off, len); }

        public override void Flush()
        {
            byte[] body = outputStream.ToArray();
            outputStream = new MemoryStream();
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "POST";
                request.ContentType = "application/x-thrift";
                request.Accept = "application/x-thrift";
                request.UserAgent = "C#/THttpClient";
                request.ContentLength = body.Length;
                using (Stream rs = request.GetRequestStream()) rs.Write(body, 0, body.Length);
                var reply = new MemoryStream();
                using (WebResponse response = request.GetResponse())
                using (Stream s = response.GetResponseStream())
                    s.CopyTo(reply);
                reply.Position = 0;
                inputStream = reply;
            }
            catch (WebException e)
            {
                // Only a WebException becomes a TTransportException in this stub; an IOException
                // while sending the body or copying the reply escapes unwrapped, while the Thrift
                // runtime's THttpClient wraps IOException too.
                throw new TTransportException(TTransportException.ExceptionType.Unknown, "HTTP request failed: " + e.Message);
            }
        }

        protected override void Dispose(bool disposing) { if (disposing) Close(); }
    }
}
