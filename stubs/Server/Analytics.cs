// Stand-in for the game's analytics server (JAnalytics: compact analytics MessageWrap frames on a kept connection,
// no reply): each message is kept, in the order it came, and written to the log.
using System.Collections.Generic;
using com.selsario.analytics;
using Thrift.Transport;

namespace GameServers;

public static class Analytics
{
    public static readonly List<MessageWrap> Received = new List<MessageWrap>();

    public static void Read(byte[] frame)
    {
        var message = TMemoryBuffer.DeSerializeCompact<MessageWrap>(frame);
        lock (Received) Received.Add(message);
        Server.Write("analytics", message.Action != null ? "action" : "profile", Server.Json(message));
    }
}
