// Stand-in for the game's servers: one program on 127.0.0.1 answering every service the game calls. Login, jackpot
// and save are binary Thrift RPC on TCP; support is a compact struct in a 4-byte big-endian length frame on TCP;
// analytics is the same framing with no reply; championship, group tournament and online ladder are compact RPC
// posted over HTTP, store and store log JSON RPC over HTTP, and the WebGL store's payment page. State is kept in
// memory; each call is one log line. The operator's lines are read from the standard input (Operator.cs).
// usage: mono Server.exe [loginPort jackpotPort savePort supportPort analyticsPort httpPort]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace GameServers;

public static class Server
{
    public static readonly int[] DefaultPorts = { 9090, 9091, 9092, 9093, 9094, 9095 };
    public static TextWriter Log = Console.Out;
    public static readonly object State = new object();
    public static string HttpAddress;

    static readonly Dictionary<string, Service> paths = new Dictionary<string, Service>
    {
        { "/championship", Competitions.Championship }, { "/grouptournament", Competitions.GroupTournament },
        { "/ladder", Ladder.Service }, { "/store", Store.Service }, { "/storelog", Store.Service },
    };

    static int Main(string[] args)
    {
        Start(args.Length > 0 ? args.Select(int.Parse).ToArray() : DefaultPorts);
        Operator.Read(Console.In);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    public static void Start(int[] ports)
    {
        Listen(ports[0], stream => ServeCalls(stream, Accounts.Login));
        Listen(ports[1], stream => ServeCalls(stream, Accounts.Jackpot));
        Listen(ports[2], stream => ServeCalls(stream, Accounts.Save));
        Listen(ports[3], stream => WriteFrame(stream, Support.Answer(ReadFrame(stream))));
        Listen(ports[4], stream => { while (true) Analytics.Read(ReadFrame(stream)); });
        var http = new HttpListener();
        HttpAddress = "http://127.0.0.1:" + ports[5];
        http.Prefixes.Add(HttpAddress + "/");
        http.Start();
        Background(() => { while (true) ServeHttp(http.GetContext()); });
        Write("server", "start", "127.0.0.1 ports " + string.Join(" ", ports));
    }

    static void Background(ThreadStart run) => new Thread(run) { IsBackground = true }.Start();

    // Each connection is served on its own thread until the client closes it.
    static void Listen(int port, Action<NetworkStream> serve)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Background(() =>
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                Background(() => { using (client) try { serve(client.GetStream()); } catch (Exception) { } });
            }
        });
    }

    static void ServeCalls(NetworkStream stream, Service service)
    {
        var transport = new TStreamTransport(stream, new BufferedStream(stream));
        while (true) service.Serve(transport);
    }

    static void ServeHttp(HttpListenerContext context)
    {
        var output = new MemoryStream();
        try
        {
            bool page = context.Request.Url.AbsolutePath == "/pay";
            if (page)
            {
                var html = Encoding.UTF8.GetBytes(Store.Page(context.Request.QueryString["product"], context.Request.QueryString["player"]));
                output.Write(html, 0, html.Length);
            }
            else if (paths.TryGetValue(context.Request.Url.AbsolutePath.TrimEnd('/'), out var service))
                service.Serve(new TStreamTransport(context.Request.InputStream, output));
            else
                context.Response.StatusCode = 404;
            context.Response.ContentType = page ? "text/html; charset=utf-8" : "application/x-thrift";
            context.Response.OutputStream.Write(output.ToArray(), 0, (int)output.Length);
        }
        catch (Exception e)
        {
            Write("http", context.Request.Url.AbsolutePath, "failed: " + e.Message);
            context.Response.StatusCode = 500;
        }
        context.Response.Close();
    }

    public static byte[] ReadFrame(Stream stream)
    {
        var transport = new TStreamTransport(stream, null);
        var head = new byte[4];
        transport.ReadAll(head, 0, 4);
        var body = new byte[head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3]];
        transport.ReadAll(body, 0, body.Length);
        return body;
    }

    static void WriteFrame(Stream stream, byte[] body)
    {
        int n = body.Length;
        stream.Write(new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }, 0, 4);
        stream.Write(body, 0, n);
    }

    public static void Write(string service, string call, string text)
    {
        lock (Log)
        {
            Log.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + service + " " + call + " " + text);
            Log.Flush();
        }
    }

    // A struct as the JSON protocol writes it, cut short for the log.
    public static string Json(TBase value)
    {
        if (value == null) return "-";
        var buffer = new TMemoryBuffer();
        value.Write(new TJSONProtocol(buffer));
        var text = Encoding.UTF8.GetString(buffer.GetBuffer());
        return text.Length > 400 ? text.Substring(0, 400) + "..." : text;
    }

    static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    public static long JavaTime(DateTime utc) => (long)(utc - UnixEpoch).TotalMilliseconds;
    public static long JavaNow => JavaTime(DateTime.UtcNow);
}

// One service's calls by name: each reads the game's X_args struct and answers with its X_result struct.
public class Service
{
    readonly string name;
    readonly Func<TTransport, TProtocol> protocol;
    readonly Dictionary<string, (Func<TBase> args, Func<TBase, TBase> answer)> calls = new Dictionary<string, (Func<TBase>, Func<TBase, TBase>)>();

    public Service(string name, Func<TTransport, TProtocol> protocol)
    {
        this.name = name;
        this.protocol = protocol;
    }

    public Service On<TArgs, TResult>(Func<TArgs, TResult> answer) where TArgs : TBase, new() where TResult : TBase
    {
        calls[typeof(TArgs).Name.Substring(0, typeof(TArgs).Name.Length - "_args".Length)] = (() => new TArgs(), args => answer((TArgs)args));
        return this;
    }

    // Reads one call and writes its reply; a call it can't answer gets the Thrift exception reply.
    public void Serve(TTransport transport)
    {
        var prot = protocol(transport);
        var message = prot.ReadMessageBegin();
        TBase args = null, result = null;
        string error = "unknown method";
        if (calls.TryGetValue(message.Name, out var call))
        {
            args = call.args();
            args.Read(prot);
        }
        else
            TProtocolUtil.Skip(prot, TType.Struct);
        prot.ReadMessageEnd();
        try { if (args != null) lock (Server.State) result = call.answer(args); }
        catch (Exception e) { error = e.Message; }
        prot.WriteMessageBegin(new TMessage(message.Name, result != null ? TMessageType.Reply : TMessageType.Exception, message.SeqID));
        if (result != null) result.Write(prot);
        else new TApplicationException(args == null ? TApplicationException.ExceptionType.UnknownMethod : TApplicationException.ExceptionType.InternalError, error).Write(prot);
        prot.WriteMessageEnd();
        prot.Transport.Flush();
        Server.Write(name, message.Name, Server.Json(args) + " -> " + (result != null ? Server.Json(result) : error));
    }
}
