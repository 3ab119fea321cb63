using System;

/// <summary>Conversions between DateTime and the Unix (seconds) and Java (milliseconds) time stamps servers send;
/// stamps become UTC times (callers subtract them from UTC now, or add a fixed offset to UTC for display).</summary>
public static class DateTimeExtensions
{
    static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static DateTime FromUnixTimeStampSeconds(long seconds)
    {
        return epoch.AddSeconds(seconds);
    }

    public static DateTime FromUnixTimeStampMilliseconds(long milliseconds)
    {
        return epoch.AddMilliseconds(milliseconds);
    }

    public static DateTime UnixTimeStampToDateTime(this long seconds)
    {
        return FromUnixTimeStampSeconds(seconds);
    }

    public static DateTime JavaTimeStampToDateTime(this long milliseconds)
    {
        return FromUnixTimeStampMilliseconds(milliseconds);
    }

    public static long ToMilisecondsTimestamp(this DateTime time)
    {
        return (long)(time.ToUniversalTime() - epoch).TotalMilliseconds;
    }

    public static long ToUnixTimestamp(this DateTime time)
    {
        return (long)(time.ToUniversalTime() - epoch).TotalSeconds;
    }
}
