// Stand-in for the game's support server (TcpRequest: one compact MessageWrap in a 4-byte big-endian length frame per
// connection, answered by one frame): a support request or a profile check opens a ticket; a solution check for a
// ticket the operator (Operator.cs) has answered gets that Solution once, encrypted with the session's AES key, which
// the private half of public_rsa unlocks, and one for a ticket still open gets no solution; a championship support
// request gets a request id.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.Serialization;
using com.selsario.services;
using NetworkModel.Support;
using Thrift.Protocol;
using Thrift.Transport;

namespace GameServers;

public static class Support
{
    static readonly RSACryptoServiceProvider rsa = PrivateKey();
    static readonly Dictionary<string, Solution> tickets = new Dictionary<string, Solution>();

    static RSACryptoServiceProvider PrivateKey()
    {
        var key = new RSACryptoServiceProvider();
        using (var xml = typeof(Support).Assembly.GetManifestResourceStream("private_rsa.xml"))
            key.ImportParameters((RSAParameters)new XmlSerializer(typeof(RSAParameters)).Deserialize(xml));
        return key;
    }

    public static byte[] Answer(byte[] frame)
    {
        var message = TMemoryBuffer.DeSerializeCompact<MessageWrap>(frame);
        TBase answer;
        lock (Server.State) answer = Answer(message);
        Server.Write("support", message.Opp.ToString(), Server.Json(message) + " -> " + Server.Json(answer));
        return TMemoryBuffer.SerializeCompact(answer);
    }

    static TBase Answer(MessageWrap message)
    {
        switch (message.Opp)
        {
            case ServiceOpp.SupportChampionship:
                return new SupportChampionshipAnswer { RequestId = Ticket() };
            case ServiceOpp.SolutionCheck:
                if (message.RequestUid == null || !tickets.TryGetValue(message.RequestUid, out var solution) || solution == null)
                    return new SupportRequestAnswer { Uid = message.RequestUid };
                tickets.Remove(message.RequestUid);
                return new SupportRequestAnswer { Uid = message.RequestUid, Solution = Encrypt(message.Session, TMemoryBuffer.SerializeCompact(solution)) };
            default:
                return new SupportRequestAnswer { Uid = Ticket() };
        }
    }

    static string Ticket()
    {
        var id = Guid.NewGuid().ToString("N");
        tickets.Add(id, null);
        return id;
    }

    public static void Solve(string ticket, Solution solution)
    {
        if (!tickets.ContainsKey(ticket)) throw new ArgumentException("no open ticket " + ticket);
        solution.RequestUid = ticket;
        tickets[ticket] = solution;
    }

    // AES-CBC with PKCS7 padding (the provider's defaults) under the session key.
    static byte[] Encrypt(SessionId session, byte[] data)
    {
        using (var aes = new AesCryptoServiceProvider())
        using (var encryptor = aes.CreateEncryptor(rsa.Decrypt(session.Key, false), session.IV))
            return encryptor.TransformFinalBlock(data, 0, data.Length);
    }
}
