using System;
using System.Diagnostics;

/// <summary>
/// Time that changing the device clock does not move: once the server's time is known, Now is that
/// time plus the time elapsed since, measured by a monotonic timer; before that it is the device
/// time. An answer that carries no server time (the epoch, as a failed login's) leaves it as it was.
/// Now is local time, like DateTime.Now.
/// </summary>
public class UnbiasedTime
{
    static UnbiasedTime _instance;

    public static UnbiasedTime Instance
    {
        get { return _instance ?? (_instance = new UnbiasedTime()); }
    }

    readonly Stopwatch sinceServerTime = new Stopwatch();
    DateTime serverTimeUtc;
    bool hasServerTime;

    public void SetServerTime(DateTime serverTime)
    {
        if (serverTime.ToUniversalTime() == DateTimeExtensions.FromUnixTimeStampMilliseconds(0))
            return;
        serverTimeUtc = serverTime.ToUniversalTime();
        hasServerTime = true;
        sinceServerTime.Reset();
        sinceServerTime.Start();
    }

    public DateTime Now()
    {
        if (!hasServerTime)
            return DateTime.Now;
        return (serverTimeUtc + sinceServerTime.Elapsed).ToLocalTime();
    }
}
