/*
 * Read-only view of a server group-tournament prize. Apply credits money and gold together, adds
 * the crate counts to the championship result and saves the profile. IsEmpty is true only when all
 * four amounts are zero.
 */
using com.cyrevex.dragracing.protocol.grouptournament;
using UnityEngine;

public class LeaguePrize
{
    private readonly GroupTournamentPrize _prize;

    public LeaguePrize(GroupTournamentPrize prize)
    {
        _prize = prize;
    }

    public int Money
    {
        get { return _prize.CommonMoney; }
    }

    public int Gold
    {
        get { return _prize.PremiumMoney; }
    }

    public int IronCrates
    {
        get { return _prize.IronCrates; }
    }

    public int PlatinumCrates
    {
        get { return _prize.PlatinumCrates; }
    }

    public void Apply()
    {
        Money prizeMoney = new Money(Money, Gold);
        prizeMoney.AddIt();
        Championship.ChampionshipResult.IronCrates += IronCrates;
        Championship.ChampionshipResult.PlatinumCrates += PlatinumCrates;
        Settings.Instance.SaveProfile();
    }

    public bool IsEmpty()
    {
        return Money == 0 && Gold == 0 && IronCrates == 0 && PlatinumCrates == 0;
    }
}
