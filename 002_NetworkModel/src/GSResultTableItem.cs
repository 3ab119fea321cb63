/*
 * Fills one row of a leaderboard table from a group-tournament or a championship player record, or
 * blanks it. The group-tournament overload hides the game-kit icon and looks up the current
 * league's winner prizes by the player's rank, showing gold and real-money amounts only when a
 * prize exists for that rank. The championship overload instead hands the player's boosters to
 * SetBoosters. Both overloads log an error and clear the row when given null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.grouptournament;

// ReSharper disable once CheckNamespace
public class GSResultTableItem : MonoBehaviour {
    [SerializeField]
    private UILabel nickname;
    [SerializeField]
    private UILabel vpScore;
    [SerializeField]
    private CarClassLabel carClass;
    [SerializeField]
    private CarRaitingLabel carRating;
    [SerializeField]
    private UILabel goldLabel;
    [SerializeField]
    private UILabel rubleLabel;
    [SerializeField]
    private GameObject gamekitIcon;

    /// <summary>
    /// Resets only nickname, score and rating; car class, prize labels and icons keep their last
    /// values.
    /// </summary>
    public void Clear() {
        nickname.text = string.Empty;
        vpScore.text = string.Empty;
        carRating.rating = 0;
    }

    public void LoadInfo(GroupTournamentLeaderboardPlayerInfo playerInfo) {
        if (playerInfo == null) {
            Debug.LogError("playerInfo is null!");
            Clear();
            return;
        }

        nickname.text = playerInfo.NickName;
        vpScore.text = playerInfo.VictoryPoints.ToString();
        // The protocol car class is cast by numeric value, so both enums must keep matching
        // underlying values.
        carClass.carClass = (InfoCarData.CarClass)playerInfo.CarClass;
        carRating.rating = playerInfo.CarRank;
        gamekitIcon.SetActiveSafe(false);

        // Reads the current league on every call; LeaguesManager.instance.current has to be set
        // before a group-tournament row is loaded.
        List<GroupTournamentPrize> prizes = LeaguesManager.instance.current.winnerPrizes;
        // Rank is 0-based, as the screen shows it: rank 0 reads prizes[0], and ranks beyond the
        // prize list show no prize.
        if (prizes.Count > 0 && playerInfo.Rank >= 0 && prizes.Count > playerInfo.Rank) {
            goldLabel.SetActiveSafe(true);
            goldLabel.text = prizes[playerInfo.Rank].PremiumMoney.ToString();
            rubleLabel.text = prizes[playerInfo.Rank].RealMoney.ToString();
        } else {
            goldLabel.SetActiveSafe(false);
        }
    }

    public void LoadInfo(ChampionshipLeaderboardPlayerInfo playerInfo) {
        if (playerInfo == null) {
            Debug.LogError("playerInfo is null!");
            Clear();
            return;
        }

        nickname.text = playerInfo.NickName;
        vpScore.text = playerInfo.VictoryPoints.ToString();
        carClass.carClass = (InfoCarData.CarClass)playerInfo.CarClass;
        SetBoosters(playerInfo.Boosters);
        carRating.rating = playerInfo.CarRank;
    }

    /// <summary>
    /// Converts each protocol booster to BoosterData.Type by numeric cast with a value of 0f; a
    /// null list leaves the container empty.
    /// </summary>
    private void SetBoosters(List<com.cyrevex.dragracing.protocol.championship.BoosterType> boosters) {
        BoosterData.BoostersContainer bc = new BoosterData.BoostersContainer();
        if (boosters != null) {
            for (int i = 0; i < boosters.Count; i++)
                bc.Add((BoosterData.Type)boosters[i], 0f);
        }
    }

    /// <summary>
    /// Same conversion for the group-tournament booster enum, a distinct type that needs its own
    /// overload.
    /// </summary>
    private void SetBoosters(List<com.cyrevex.dragracing.protocol.grouptournament.BoosterType> boosters) {
        BoosterData.BoostersContainer bc = new BoosterData.BoostersContainer();
        if (boosters != null) {
            for (int i = 0; i < boosters.Count; i++)
                bc.Add((BoosterData.Type)boosters[i], 0f);
        }
    }
}
