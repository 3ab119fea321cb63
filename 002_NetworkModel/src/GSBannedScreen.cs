/*
 * Shows why and until when the account is banned, and lets the player switch account by pushing
 * GSChangeAccountScreen in ChangeAccount mode.
 */
using System;
using com.selsario.services;
using UnityEngine;

/// <summary>
/// Class describes BannedScreen
/// </summary>
internal class GSBannedScreen : IScreen {
  [SerializeField]
  private UIButton _buttonSwitchAccount;
  [SerializeField]
  private UILabel _banReasonLabel;
  [SerializeField]
  private UILabel _banDateLabel;
  [SerializeField]
  private UILabel _banTermLabel;

  public static Action OnRetryClick;
  public static Action OnSwitchUserClick;

  #region UnityMethods

  private void Awake() {
    _buttonSwitchAccount.AddOnClick(new EventDelegate(ButtonSwitchAccountClick));
  }


  #endregion

  #region Callbacks

  private void ButtonSwitchAccountClick() {
    GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.ChangeAccount);
    ScreenController.instance.PushScreen<GSChangeAccountScreen>();
  }

  #endregion

  #region PublicMethods

  /// <summary>
  /// Setup Screen data from BanInfo data
  /// </summary>
  /// <param name="banInfo"></param>
  public void Setup(BanInfo banInfo) {
    // A null BanInfo leaves the labels unchanged.
    if (banInfo != null) {
      _banReasonLabel.text = banInfo.BanDescription;
      // BanDate is read as milliseconds since the Unix epoch in UTC and shown with the default
      // DateTime format.
      DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      _banDateLabel.text = dateTime.AddMilliseconds(banInfo.BanDate).ToString();

      var timespan = banInfo.BanTerm;
      string result = "Срок: ";
      // BanTerm is in seconds, and -1 means a permanent ban.
      if (timespan == -1) {
        result += "НАВСЕГДА";
      } else {
        var minutes = (timespan / (60)) % 60;
        var hours = (timespan / (60 * 60)) % 24;
        var days = (timespan / (60 * 60 * 24));
        // Zero parts are left out. For example, 90061 seconds gives 1 day, 1 hour, 1 minute and 1
        // second, so "Срок: 1д 1ч 1м 1с"; 0 leaves just the prefix.
        timespan = timespan % 60;

        result += days != 0 ? days + "д " : string.Empty;
        result += hours != 0 ? hours + "ч " : string.Empty;
        result += minutes != 0 ? minutes + "м " : string.Empty;
        result += timespan != 0 ? timespan + "с" : string.Empty;
      }

      _banTermLabel.text = result;
    }
  }

  #endregion
}
