using System;

/// <summary>
/// When the black market's free crates can be taken again, kept in the profile (BlackMarketInfo) by the
/// unbiased clock. A free iron crate can be taken maxIronChances times, ironDelaySeconds apart; then the
/// chances are spent (IronChances -1) until the next day. A free platinum crate comes every platinumDelaySeconds.
/// </summary>
public class BlackMarketTimer
{
    public static readonly BlackMarketTimer instance = new BlackMarketTimer();

    public int maxIronChances = 5;
    public long ironDelaySeconds = 4 * 3600;
    public long platinumDelaySeconds = 24 * 3600;

    private static NetworkModel.BlackMarketInfo info
    {
        get { return Settings.Instance.profile.ProgressEvents.Blackmarket; }
    }

    private static DateTime now
    {
        get { return UnbiasedTime.Instance.Now().ToUniversalTime(); }
    }

    public bool IsIronTimerComplete
    {
        get { return info.IronChances >= 0 && now.Ticks >= info.IronDoneTime; }
    }

    public bool IsPlatinumTimerComplete
    {
        get { return now.Ticks >= info.PlatinumDoneTime; }
    }

    /// <summary>A free iron crate was taken: one chance is used and the wait starts (till tomorrow once all are used).</summary>
    public void StartIronTimer()
    {
        var bm = info;
        bm.IronChances++;
        if (bm.IronChances >= maxIronChances)
        {
            bm.IronChances = -1;
            bm.IronDoneTime = now.Date.AddDays(1).Ticks;
        }
        else
        {
            bm.IronDoneTime = now.AddSeconds(ironDelaySeconds).Ticks;
        }
        Settings.Instance.SaveProfile();
    }

    public void StartPlatinumTimer()
    {
        info.PlatinumDoneTime = now.AddSeconds(platinumDelaySeconds).Ticks;
        Settings.Instance.SaveProfile();
    }

    /// <summary>After the tutorial crate: the drop table goes on from rewardIndex and both free crates wait.</summary>
    public void StartTimersFromTutor(int rewardIndex)
    {
        info.DropItemIndex = rewardIndex;
        StartIronTimer();
        StartPlatinumTimer();
    }

    /// <summary>Gives the iron chances back once the day they ran out in is over.</summary>
    public void Check()
    {
        var bm = info;
        if (bm.IronChances < 0 && now.Ticks >= bm.IronDoneTime)
        {
            bm.IronChances = 0;
            Settings.Instance.SaveProfile();
        }
    }
}
