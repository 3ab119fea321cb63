using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Thrift.Transport
{
    /// <summary>
    /// Thrift transport for platforms where the blocking THttpClient can't be used (WebGL): the request
    /// written by a client's send_X is only collected (Flush keeps it), SendData() posts it through Unity's WWW
    /// and is yielded from a coroutine, and after that the client's recv_X reads the response body. A failed
    /// post leaves the text in Error and nothing to read.
    /// </summary>
    public class TWebGLUnityHttpClient : TTransport
    {
        private readonly string url;
        private MemoryStream outputStream = new MemoryStream();
        private MemoryStream inputStream;
        private bool isOpen;

        public TWebGLUnityHttpClient(string url)
        {
            this.url = url;
        }

        /// <summary>Error text of the last SendData, null or empty when it succeeded.</summary>
        public string Error { get; private set; }

        public override bool IsOpen { get { return isOpen; } }

        public override void Open()
        {
            isOpen = true;
        }

        public override void Close()
        {
            isOpen = false;
            inputStream = null;
            outputStream = new MemoryStream();
        }

        public override int Read(byte[] buf, int off, int len)
        {
            if (inputStream == null)
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "No response: SendData has not completed" + (string.IsNullOrEmpty(Error) ? "" : " (" + Error + ")"));
            return inputStream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            outputStream.Write(buf, off, len);
        }

        /// <summary>
        /// Posts the collected request to the url and waits for the reply; yield it from a coroutine.
        /// </summary>
        public IEnumerator SendData()
        {
            byte[] body = outputStream.ToArray();
            outputStream = new MemoryStream();
            inputStream = null;
            Error = null;
            var headers = new Dictionary<string, string>
            {
                { "Content-Type", "application/x-thrift" },
                { "Accept", "application/x-thrift" }
            };
            using (var www = new WWW(url, body, headers))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                    Error = www.error;
                else
                    inputStream = new MemoryStream(www.bytes ?? new byte[0], false);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
        }
    }
}
