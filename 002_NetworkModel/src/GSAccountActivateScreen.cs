/*
 * Offers a player on a temporary login the choice to skip, log in or create an account. Login and
 * create are handed to GSOptionsScreen, which is found lazily through ScreenController. On
 * activation, a non-temporary login pops this screen and raises OnSkip straight away.
 */
using System;
using com.selsario.services;
using UnityEngine;
public class GSAccountActivateScreen : IScreen {
  [SerializeField]
  private UILabel commonLabel;
  [SerializeField]
  private UILabel bankLabel;
  [SerializeField]
  private UIButton cancelBtn;
  [SerializeField]
  private UIButton loginBtn;
  [SerializeField]
  private UIButton createBtn;

  public event Action OnSkip;

  private GSOptionsScreen _optionScreen;

  private GSOptionsScreen optionScreen {
    get {
      if (_optionScreen == null) {
        _optionScreen = ScreenController.instance.GetScreen<GSOptionsScreen>();
      }
      return _optionScreen;
    }
  }

  private void Awake() {
    cancelBtn.AddOnClick(new EventDelegate(onCancelClick));
    loginBtn.AddOnClick(new EventDelegate(onLoginBtnClick));
    createBtn.AddOnClick(new EventDelegate(onCreateBtnClick));
  }

  /// <summary>
  /// Cancel raises OnSkip without popping the screen.
  /// </summary>
  private void onCancelClick() {
    if (OnSkip != null) {
      OnSkip();
    }
  }

  private void onCreateBtnClick() {
    optionScreen.OnButtonAccountTiedClick();
  }

  private void onLoginBtnClick() {
    optionScreen.OnButtonAccountChangeClick();
  }

  public override void Activate() {
    if (!JcConnectionHelper.JcLogin.IsTempLogin()) {
      ScreenController.instance.PopScreen();
      if (OnSkip != null) {
        OnSkip();
      }
    }
  }

  public override void OnPush() {
    commonLabel.SetActiveSafe(false);
    bankLabel.SetActiveSafe(false);
    // Both labels are hidden first. Then SetActiveSafe is called with no argument on only one of
    // them: bankLabel if a BankScreen is on the stack, otherwise commonLabel.
    if (ScreenController.instance.ScreenInStack<BankScreen>()) {
      bankLabel.SetActiveSafe();
    } else {
      commonLabel.SetActiveSafe();
    }
  }
}
