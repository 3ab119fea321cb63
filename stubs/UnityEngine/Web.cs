// Stand-in for the Unity engine (UnityEngine): WWW (a real HTTP GET/POST or file read on a background thread) and Ping.
// This machine may only talk to itself: addresses other than loopback (and file://) fail the way an unreachable host does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    internal static class LocalNetwork
    {
        internal static bool Allowed(Uri uri) => uri.IsFile || uri.IsLoopback;
        internal static bool Allowed(string host) =>
            IPAddress.TryParse(host, out var ip) ? IPAddress.IsLoopback(ip) : string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase);
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly object m_Lock = new object();
        volatile bool m_Done;
        byte[] m_Bytes;
        string m_Error;
        HttpWebRequest m_Request;

        public string url { get; }
        public bool isDone => m_Done;
        public override bool keepWaiting => !m_Done;
        /// <summary>Null while running and on success; the failure text otherwise (e.g. "404 Not Found").</summary>
        public string error { get { lock (m_Lock) return m_Error; } }
        public byte[] bytes { get { lock (m_Lock) return m_Done ? m_Bytes ?? new byte[0] : new byte[0]; } }
        public string text => Encoding.UTF8.GetString(bytes);
        /// <summary>A new texture from the downloaded image each time; an 8x8 blank one until then or if it isn't one.</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(8, 8);
                if (m_Done) t.LoadImage(bytes);
                return t;
            }
        }

        public WWW(string url) : this(url, null, null) { }
        /// <summary>POST when postData is given, GET otherwise.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var t = new Thread(() => Run(postData, headers)) { IsBackground = true, Name = "WWW " + url };
            t.Start();
        }

        /// <summary>No download cache here: the same as a plain request of the address.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        /// <summary>Form-style escaping: UTF-8 percent codes, spaces as '+'.</summary>
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        void Run(byte[] postData, Dictionary<string, string> headers)
        {
            byte[] result = null; string err = null;
            try
            {
                var uri = new Uri(url);
                if (!LocalNetwork.Allowed(uri)) throw new WebException("Cannot resolve destination host", WebExceptionStatus.NameResolutionFailure);
                if (uri.IsFile) result = File.ReadAllBytes(uri.LocalPath);
                else
                {
                    var req = (HttpWebRequest)WebRequest.Create(uri);
                    lock (m_Lock) m_Request = req;
                    req.Method = postData != null ? "POST" : "GET";
                    if (headers != null)
                        foreach (var h in headers)
                        {
                            if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = h.Value;
                            else if (string.Equals(h.Key, "Accept", StringComparison.OrdinalIgnoreCase)) req.Accept = h.Value;
                            else if (string.Equals(h.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) req.UserAgent = h.Value;
                            else req.Headers[h.Key] = h.Value;
                        }
                    if (postData != null)
                    {
                        if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
                        req.ContentLength = postData.Length;
                        using (var s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
                    }
                    using (var resp = (HttpWebResponse)req.GetResponse())
                        result = ReadAll(resp);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse r)
            {
                using (r) { err = (int)r.StatusCode + " " + r.StatusDescription; result = ReadAll(r); }
            }
            catch (Exception e) { err = e.Message; }
            lock (m_Lock) { m_Bytes = result; m_Error = err; m_Request = null; }
            m_Done = true;
        }

        static byte[] ReadAll(WebResponse r)
        {
            using (var s = r.GetResponseStream())
            using (var ms = new MemoryStream()) { s.CopyTo(ms); return ms.ToArray(); }
        }

        /// <summary>Aborts a request still running.</summary>
        public void Dispose()
        {
            lock (m_Lock)
            {
                if (m_Done) return;
                m_Request?.Abort();
                if (m_Error == null) m_Error = "aborted";
            }
        }
    }

    /// <summary>ICMP echo of an address; isDone turns true when the answer comes. Hosts beyond loopback never answer here.</summary>
    public sealed class Ping
    {
        volatile int m_Time = -1;
        public bool isDone => m_Time >= 0;

        public Ping(string address)
        {
            if (!LocalNetwork.Allowed(address)) return;
            new Thread(() =>
            {
                try
                {
                    using (var p = new System.Net.NetworkInformation.Ping())
                    {
                        var reply = p.Send(address, 5000);
                        if (reply.Status == IPStatus.Success) m_Time = (int)reply.RoundtripTime;
                    }
                }
                catch (PingException) { }
                catch (InvalidOperationException) { }
            }) { IsBackground = true, Name = "Ping " + address }.Start();
        }
    }
}
