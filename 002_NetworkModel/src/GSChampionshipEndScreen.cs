/*
 * Shows the result panel of a championship. Of three root objects (end, lottery, winner), the one
 * matching the screen state is switched on, and the winner view shows the premium money of the
 * first untaken reward from LeaguesManager. Activation repaints the screen, and popping it takes
 * that reward if one remains. The static checks report whether the screen should be shown: leagues
 * are loaded and the prize is not yet collected.
 */
using com.cyrevex.dragracing.protocol.grouptournament;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GSChampionshipEndScreen : IScreen {
  public enum ScreenState {
    None = 0, ChampEnd = 1, ChampWin = 2, LotteryWin = 3
  }
  [System.Serializable]
  class WinnerInfo {
    [SerializeField]
    private UILabel nicknameLabel;

    [SerializeField]
    private UILabel prizeLabel;

    /// <summary>
    /// prizeLabel is optional; the nickname label must be set.
    /// </summary>
    public void Draw(string nickname, string reward) {
      nicknameLabel.text = nickname;
      if (prizeLabel != null)
        prizeLabel.text = reward;
    }
  }

  #region serialized
  [Header("Champ End")]
  [SerializeField]
  private GameObject champEndRoot;

  [SerializeField]
  private List<WinnerInfo> champWinnerList_gold;
  [SerializeField]
  private List<WinnerInfo> champWinnerList;
  [SerializeField]
  private List<WinnerInfo> lotteryWinnerList;
  [SerializeField]
  private List<WinnerInfo> lotteryWinnerList_gold;

  [SerializeField]
  private UILabel placeChampEndLabel;
  [SerializeField]
  private UILabel vpChampEndLabel;

  [Header("Lottery")]
  [SerializeField]
  private GameObject lotteryRoot;
  [SerializeField]
  private UILabel lotteryGoldLabel;
  [SerializeField]
  private UILabel lotteryRubLabel;

  [Header("Champ winner")]
  [SerializeField]
  private GameObject champWinnerRoot;
  [SerializeField]
  private UILabel champWinnerGoldLabel;
  [SerializeField]
  private UILabel champWinnerRubLabel;
  [SerializeField]
  private UILabel champWinnerPlaceLabel;
  #endregion
  #region private
  private string champWinnerPlaceFormat;
  #endregion
  #region static
  public static bool isValid {
    get {
      if (!isChampOverAndResultIsLoaded) return false;
      if (Championship.IsCollectedPrize) return false;
      return true;
    }
  }

  /// <summary>
  /// Uses the same conditions as isValid.
  /// </summary>
  public static bool isValidForPin {
    get {
      if (!isChampOverAndResultIsLoaded) return false;
      if (Championship.IsCollectedPrize) return false;
      return true;
    }
  }

  private static bool isChampOverAndResultIsLoaded {
    get { return LeaguesManager.instance.inited; }
  }
  #endregion
  #region public/system
  private void Awake() {
    // Captures the designer-set text of champWinnerPlaceLabel before Clear blanks it.
    champWinnerPlaceFormat = champWinnerPlaceLabel.text;
    Clear();
  }

  public override void Activate() {
    base.Activate();
    Repaint();
  }

  public override void OnPop() {
    base.OnPop();
    // Does nothing when every reward is taken; otherwise takes only the first untaken one.
    var reward = LeaguesManager.instance.GetFirstUntakenReward();
    if (reward == null)
      return;
    LeaguesManager.instance.TakeReward(reward);
  }

  void Repaint() {
    ScreenState state = GetCurrentState();
    DrawState(state);
  }

  /// <summary>
  /// Always reports ChampWin, so Repaint draws only the winner view.
  /// </summary>
  public ScreenState GetCurrentState() {
    return ScreenState.ChampWin;
  }

  #endregion
  private void DrawState(ScreenState state) {
    // At most one root is active, and None hides all three.
    champEndRoot.SetActive(state == ScreenState.ChampEnd);
    lotteryRoot.SetActive(state == ScreenState.LotteryWin);
    champWinnerRoot.SetActive(state == ScreenState.ChampWin);
    bool hasRewards = state == ScreenState.ChampWin || state == ScreenState.LotteryWin;

    switch (state) {
      case ScreenState.None:
        Clear();
        break;
      case ScreenState.ChampEnd:
        break;
      case ScreenState.ChampWin: {
          // Precondition: GetFirstUntakenReward returns a reward here, because its Prize is read
          // directly.
          var prize = LeaguesManager.instance.GetFirstUntakenReward().Prize;

          champWinnerPlaceLabel.text = string.Empty;
          placeChampEndLabel.text = string.Empty;

          champWinnerGoldLabel.text = Money.ToStringPremium(prize.PremiumMoney);
        }
        break;
      case ScreenState.LotteryWin:
        break;
    }
  }

  void Clear() {
    // Blanks five labels in one chained assignment; lotteryRubLabel and champWinnerRubLabel are
    // left unchanged.
    placeChampEndLabel.text = lotteryGoldLabel.text = champWinnerPlaceLabel.text = champWinnerGoldLabel.text = vpChampEndLabel.text = string.Empty;
  }
}
