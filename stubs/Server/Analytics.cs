// Stand-in for the game's analytics server (JAnalytics: compact analytics MessageWrap frames on a kept connection,
// no reply): each message is written to the log.
using com.selsario.analytics;
using Thrift.Transport;

namespace GameServers;

public static class Analytics
{
    public static void Read(byte[] frame)
    {
        var message = TMemoryBuffer.DeSerializeCompact<MessageWrap>(frame);
        Server.Write("analytics", message.Action != null ? "action" : "profile", Server.Json(message));
    }
}
