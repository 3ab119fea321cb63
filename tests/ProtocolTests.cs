using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.selsario.services;
using Thrift.Protocol;
using Thrift.Transport;
using Xunit;

public class ProtocolTests
{
    // A test double of one server: it accepts one connection on 127.0.0.1 and answers each call
    // read from it with `answer` (name, protocol in, protocol out, sequence id), using the game's
    // generated args/result structs, until the client hangs up.
    sealed class LoopbackServer : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly Thread thread;
        public Exception Error;
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public LoopbackServer(Func<ServerTransport, TProtocol> protocol, Action<TMessage, TProtocol, TProtocol> answer)
        {
            listener.Start();
            thread = new Thread(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var prot = protocol(new ServerTransport(stream));
                        while (true)
                        {
                            TMessage msg;
                            try { msg = prot.ReadMessageBegin(); } catch (Exception) { break; }
                            answer(msg, prot, prot);
                            prot.Transport.Flush();
                        }
                    }
                }
                catch (Exception e) { Error = e; }
            }) { IsBackground = true };
            thread.Start();
        }

        public void Dispose() { listener.Stop(); thread.Join(5000); }
    }

    // The server's side of the connection as a Thrift transport.
    sealed class ServerTransport : TStreamTransport
    {
        public ServerTransport(NetworkStream s) : base(s, s) { }
    }

    static void Reply(TProtocol oprot, TMessage call, TBase result)
    {
        oprot.WriteMessageBegin(new TMessage(call.Name, TMessageType.Reply, call.SeqID));
        result.Write(oprot);
        oprot.WriteMessageEnd();
    }

    // Login job: JcLoginServiceManager signs in over a raw TCP socket with the binary protocol
    // (LoginService.Login with the salted password hash and the client version from its settings),
    // then pings on the same connection (PingV2), as the login worker does every 2.5 s.
    [Fact]
    public void LoginManagerSignsInAndPingsOnTheSameConnection()
    {
        int calls = 0;
        using (var server = new LoopbackServer(t => new TBinaryProtocol(t), (msg, iprot, oprot) =>
        {
            calls++;
            if (msg.Name == "Login")
            {
                var args = new LoginService.Login_args();
                args.Read(iprot);
                iprot.ReadMessageEnd();
                bool ok = args.UserName == "player@example" && args.PasswordHash == JcLoginServiceManagerAbstract.ComputeHash("secret") && args.ClientVersion == 1;
                var response = new LoginServiceResponse(ok ? LoginServiceResult.Success : LoginServiceResult.NotCorrectUserNameOrPassword, true)
                {
                    AccessToken = "token-1", NickName = "Racer", UUID = "uuid-1", ServerTimeStamp = 1700000000000L,
                    Gift = new Gift { GiftId = "g1", Items = new System.Collections.Generic.List<GiftItem> { new GiftItem { Id = "box_iron", Count = 2 } } }
                };
                Reply(oprot, msg, new LoginService.Login_result { Success = response });
            }
            else
            {
                Assert.Equal("PingV2", msg.Name);
                new LoginService.PingV2_args().Read(iprot);
                iprot.ReadMessageEnd();
                Reply(oprot, msg, new LoginService.PingV2_result { Success = new PingResponse(PingResult.SUCCESS) });
            }
        }))
        {
            TestGame.Set(UnityEngine.Resources.Load("JCServices/JcLoginServiceSettings"), "productionServerPort", server.Port);
            try
            {
                LoginServiceResponse login = JcLoginServiceManager.Login("player@example", "secret");
                Assert.Equal(LoginServiceResult.Success, login.LoginResult);
                Assert.Equal("token-1", login.AccessToken);
                Assert.Equal("uuid-1", login.UUID);
                Assert.Equal(1700000000000L, login.ServerTimeStamp);
                Assert.Equal("box_iron", Assert.Single(login.Gift.Items).Id);

                PingResponse ping = JcLoginServiceManager.PingV2();
                Assert.Equal(PingResult.SUCCESS, ping.Result);
                Assert.Equal(2, calls);
            }
            finally
            {
                JcLoginServiceManager.Disconnect();
            }
            Assert.Null(server.Error);
        }
    }
}
