/*
 * Asks for an e-mail before payment and reports the choice through OnResult. Confirming validates
 * the field; discarding returns false with an empty e-mail. Either way the screen calls OnResult
 * first and then pops itself from ScreenController.
 */
using System;
using UnityEngine;

public class ConfirmPayScreen : IScreen {
  [SerializeField]
  private UIButton _confirmButton;
  [SerializeField]
  private UIButton _discardButton;
  [SerializeField]
  private UIInput _email;
  [SerializeField]
  private UILabel _errorLabel;

  public System.Action<Result> OnResult;

  private void Awake() {
    _confirmButton.AddOnPressed(new EventDelegate(OnConfirmClcik));
    _discardButton.AddOnPressed(new EventDelegate(OnDiscradClick));

    // Pre-fills the field with the current login when one is set.
    if (!JcConnectionHelper.JcLogin.Login.IsNullOrEmpty()) {
      _email.value = JcConnectionHelper.JcLogin.Login;
    }
    _errorLabel.enabled = false;
  }

  /// <summary>
  /// Submitting the field runs the same validation as the confirm button.
  /// </summary>
  public void OnSubmit() {
    OnConfirmClcik();
  }

  /// <summary>
  /// OK-Button-Click
  /// </summary>
  protected virtual void OnConfirmClcik() {
    // Empty input is checked before format, so each case gets its own error text. Failing either
    // check keeps the screen open.
    if (_email.value.Equals(string.Empty)) {
      _errorLabel.enabled = true;
      _errorLabel.text = "Пожалуйста, введите ваш e-mail";
      return;
    }
    if (!_email.value.IsEmail()) {
      _errorLabel.enabled = true;
      _errorLabel.text = "Введите корректный e-mail";
      return;
    }
    CloseWithResult(new Result(true, _email.value));
  }

  /// <summary>
  /// Discard Button is Clicked
  /// </summary>
  protected void OnDiscradClick() {
    CloseWithResult(new Result(false, string.Empty));
  }

  /// <summary>
  /// Close this Screen and Pass result
  /// </summary>
  /// <param name="result"></param>
  protected virtual void CloseWithResult(Result result) {
    OnResult.SafetyInvoke(result);
    ScreenController.instance.PopScreen();
  }

  /// <summary>
  /// Result returned on the screen close
  /// </summary>
  public class Result {
    public Result(bool result, string email = "") {
      ConfirmResult = result;
      Email = email;
    }

    public bool ConfirmResult { get; set; }

    public string Email { get; set; }
  }
}
