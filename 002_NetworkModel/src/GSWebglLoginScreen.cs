/*
 * Offers two buttons that configure GSChangeAccountScreen in tied-account (create) or
 * change-account (log in) mode and push it. When enabled while the login is not temporary and this
 * screen is on top, it pops itself.
 */
using UnityEngine;

public class GSWebglLoginScreen : IScreen
{
    #region Inspector props
    [SerializeField] UIButton loginBtn;
    [SerializeField] UIButton createBtn;
    #endregion

    #region Buttons events
    private void Awake() {
        loginBtn.AddOnClick(onLoginBtnClick);
        createBtn.AddOnClick(onCreateBtnClick);
    }

    private void onCreateBtnClick() {
        GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.TiedAccount, isShowTopPanel: false, isShowCancelButton: true, isShowToplabel: true);
        ScreenController.instance.PushScreen<GSChangeAccountScreen>(hideOtherScreens: true, disableInput: true);
    }

    private void onLoginBtnClick() {
        GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.ChangeAccount, isShowTopPanel: false, isShowCancelButton: true, isShowToplabel: true);
        ScreenController.instance.PushScreen<GSChangeAccountScreen>(hideOtherScreens: true, disableInput: true);
    }
    #endregion

    private void OnEnable() {
        if(!JcConnectionHelper.JcLogin.IsTempLogin()) {
            if(ScreenController.instance.IsTop<GSWebglLoginScreen>()) {
                ScreenController.instance.PopScreen(1);
            }
        }
    }
}
