/*
 * Shows the win or lose view after an underground race, chosen by the static isWin that callers
 * set before pushing. On each push it toggles both roots, writes the current tournament's money
 * reward when won and updates the place group of the matching ChampionshipPlaceResult.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class GSUndergroundWinScreen : IScreen {
    public static bool isWin = false;

    [SerializeField]
    private GameObject winGO;
    [SerializeField]
    private GameObject loseGO;

    [Header("Win info")]
    [SerializeField]
    private UILabel money;
    [SerializeField]
    private ChampionshipPlaceResult champPlaceResultWin;

    [Header("Lose info")]
    [SerializeField]
    private ChampionshipPlaceResult champPlaceResultLose;

    /// <summary>
    /// With "{0:#,#}" a value of 12500 prints as 12,500 in an English culture, and 0 prints as an
    /// empty string.
    /// </summary>
    [SerializeField]
    private string moneyFormat = "{0:#,#}";

    private ChampionshipPlaceResult champPlaceResult { get { return isWin ? champPlaceResultWin : champPlaceResultLose; } }

    private void Awake() {
        money.text = "0";
    }

    public override void OnPush() {
        base.OnPush();
        Repaint();
    }

    private void Repaint() {
        winGO.SetActive(isWin);
        loseGO.SetActive(!isWin);
        // Without a current tournament the money label keeps its earlier text, "0" from Awake on
        // first use.
        if (isWin && Tournament.current) {
            int moneyCount = Tournament.current.GetMoneyReward();
            money.text = string.Format(moneyFormat, moneyCount);
        }

        champPlaceResult.UpdatePlaceGroup(0);
    }
}
