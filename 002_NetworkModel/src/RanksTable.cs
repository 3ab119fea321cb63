/*
 * Converts a championship status into the player's percentile and prize-group index; call
 * UpdateTable before reading either public value.
 */
using UnityEngine;

using com.cyrevex.dragracing.protocol.championship;

public class RanksTable
{
    int participants;
    int playerRank;
    int rankInPercents = 100;
    public int currentGroupIndex { get; private set; }
    public int currentRankInPercents { get { return rankInPercents; } }

    public RanksTable()
    {
    }

    public void UpdateTable(ChampionshipStatus status)
    {
        playerRank = status.Rank;

        // A non-positive rank falls back to the previous call's participant count, read before it
        // is overwritten below; on the first call that is 0, which gives 100 percent.
        if (playerRank <= 0)
        {
            playerRank = participants;
        }

        participants = status.Participants;

        // Defaults to one past the last group and stays there if no group matches; at least one
        // prize is expected.
        currentGroupIndex = status.Prizes.Count;

        rankInPercents = playerRank > 0 ? RankInPercents(playerRank, participants) : 100;

        ChampionshipPrize prize = status.Prizes[status.Prizes.Count - 1];
        if (prize.RankInPercent > rankInPercents)
        {
            for (int i = 0; i < status.Prizes.Count; i++)
            {
                ChampionshipPrize prizeRank = status.Prizes[i];
                // A positive Rank marks an exact-rank group; otherwise the prize is a percentile
                // band, and the scan stops at the first band above the player's percent.
                if (prizeRank.Rank > 0)
                {
                    if (prizeRank.Rank == playerRank)
                    {
                        currentGroupIndex = i;
                        break;
                    }
                }
                else
                {
                    currentGroupIndex = i;

                    if (rankInPercents < prizeRank.RankInPercent)
                        break;
                }
            }
        }
    }

    private static int RankInPercents(int playerRank, int participants)
    {
        // Rank 3 of 10 gives 30 - 0.001, which ceils to 30; the offset keeps float error from
        // lifting exact values, and the result is clamped to 1..100.
        return Mathf.Clamp(Mathf.CeilToInt(100 * playerRank / (float)Mathf.Max(participants, 1) - 0.001f), 1, 100);
    }
}
