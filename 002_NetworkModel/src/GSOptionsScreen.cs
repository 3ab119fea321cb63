/*
 * Extends the options screen with an account tab beside the settings group. OnAwake wires sound,
 * music, vibration, units and language, then opens on settings. Init fills the account tab from
 * JcConnectionHelper.JcLogin, choosing labels and buttons by whether the login is temporary.
 * Changing or creating an account first shows a warning dialog and, on confirmation, pushes
 * GSChangeAccountScreen; tying pushes it directly. ShowCreateAccount makes the next OnPush open
 * the account tab.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class GSOptionsScreen : OptionsScreen {
    [Header("tabs buttons")]
    [SerializeField] UIToggle AccountToogle;
    [Header("account group")]
    [SerializeField] GameObject AccountGroupContainer;
    [SerializeField] UILabel AccountNameLabel;
    [SerializeField] UIButton AccountChangeButton;
    [SerializeField] UIButton AccountChangeButtonCentre;
    [SerializeField] UIButton AccountTiedButtonCentre;
    [SerializeField] UIButton AccountCreateButton;

    [Header("Dialogs")]
    [SerializeField]
    private DialogBoxText DialogWarningYouLostProgressAndLoadOtherProfileForTempAccount;
    [SerializeField]
    private DialogBoxText DialogWarningYouLostProgressAndLoadOtherProfile;
    [SerializeField]
    private DialogBoxText DialogWarningYouLostProgressAndCreateNewProfileForTempAccount;
    [SerializeField]
    private DialogBoxText DialogWarningYouLostProgressAndCreateNewProfile;

    [SerializeField] string AccountTempText = "ВРЕМЕННЫЙ";

    private static bool showAccountOnStart;
    
    protected override void OnAwake() {
        // Records whether the car info desk's bank button was enabled when this screen woke.
        isBankWasEnabled = CarInfoDesk.Instance && CarInfoDesk.Instance.bankButtonEnable;
        vibraState = vibration.GetComponent<AnimatorState>();
        vibraCollider = vibration.GetComponent<BoxCollider>();

        sound.onChange.Add(new EventDelegate(UpdateSound));
        music.onChange.Add(new EventDelegate(UpdateMusic));
        vibration.onChange.Add(new EventDelegate(UpdateVibration));

        settings.value = true;
        UIEventListener.Get(metric.gameObject).onClick += delegate { UpdateMetric(); };
        UIEventListener.Get(imperial.gameObject).onClick += delegate { UpdateImperial(); };
        version.gameObject.SetActive(Application.platform == RuntimePlatform.Android);
        // Language toggles are only synced with the current locale and wired to OnLang when
        // GarageMenu is in the stack and a LocaleContainer exists. langSelect records which branch
        // ran.
        if (ScreenController.instance.ScreenInStack<GarageMenu>() && LocaleContainer.Instance) {
            titleLabel.gameObject.SetActive(false);
            moreGameButton.gameObject.SetActive(!Settings.TvVersion);
            settings.gameObject.SetActive(true);
            var eventDelegate = new EventDelegate(OnLang);
            for (var ltIndex = 0; ltIndex < langTouggles.Count; ltIndex++) {
                langTouggles[ltIndex].button.value = LocaleContainer.Instance.Current == langTouggles[ltIndex].lang;
                langTouggles[ltIndex].button.onChange.Add(eventDelegate);
            }
            langSelect = true;
        } else {
            titleLabel.gameObject.SetActive(false);
            moreGameButton.gameObject.SetActive(false);
            settings.gameObject.SetActive(true);
            languages.gameObject.SetActive(false);
            langSelect = false;
        }

        // These run after the branch, so the more-games button and the language group end up
        // hidden in both cases.
        moreGameButton.gameObject.SetActive(false);
        languages.gameObject.SetActive(false);
        
        AccountToogle.onChange.Add(new EventDelegate(OnToogleAccountChange));

        settings.value = true;
        
        // The tab starts on settings. OnToogleAccountChange is then called directly so both groups
        // match that value.
        AccountToogle.value = false;

        OnToogleAccountChange();

        AccountTiedButtonCentre.AddOnClick(new EventDelegate(OnButtonAccountTiedClick));
        AccountCreateButton.AddOnClick(new EventDelegate(OnButtonAccountCreateClick));

        AccountChangeButton.AddOnClick(new EventDelegate(OnButtonAccountChangeClick));
        AccountChangeButtonCentre.AddOnClick(new EventDelegate(OnButtonAccountChangeClick));
    }

    public void OnButtonAccountChangeClick() {
        // Temporary logins get their own warning text. The dialog callback only acts on a positive
        // answer.
        var dialogBoxText = JcConnectionHelper.JcLogin.IsTempLogin()
            ? DialogWarningYouLostProgressAndLoadOtherProfileForTempAccount
            : DialogWarningYouLostProgressAndLoadOtherProfile;

        DialogBox.Show(dialogBoxText, (dialogResult) =>
            {
                if (dialogResult) {
                    // Setup runs before the push, with ChangeAccount mode and the same three flags
                    // the other account actions use.
                    GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.ChangeAccount, false, true, true);
                    ScreenController.instance.PushScreen<GSChangeAccountScreen>(true);
                }
            }, DialogBox.QuestionType.ChangeAccount);
    }

    private void OnButtonAccountCreateClick() {
        var dialogBoxText = JcConnectionHelper.JcLogin.IsTempLogin()
            ? DialogWarningYouLostProgressAndCreateNewProfileForTempAccount
            : DialogWarningYouLostProgressAndCreateNewProfile;

        DialogBox.Show(dialogBoxText, (dialogResult) =>
        { 
                if (dialogResult) {
                    GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.CreateNewAccount, false, true, true);
                    ScreenController.instance.PushScreen<GSChangeAccountScreen>(true);
                }
            }, DialogBox.QuestionType.ChangeAccount);
    }

    public void OnButtonAccountTiedClick() {
        // Unlike change and create, tying pushes the account screen without a warning dialog.
        GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.TiedAccount, false, true, true);
        ScreenController.instance.PushScreen<GSChangeAccountScreen>(true);
    }

    void UpdateAccountText()
    {
        // A temporary login shows AccountTempText with the tie and side change buttons. An email
        // login shows the login name with the centre change button and the create button.
        if (JcConnectionHelper.JcLogin.IsTempLogin())
        {
            AccountNameLabel.text = AccountTempText;
            AccountTiedButtonCentre.gameObject.SetActive(true);
            AccountChangeButtonCentre.gameObject.SetActive(false);
            AccountChangeButton.gameObject.SetActive(true);
            AccountCreateButton.gameObject.SetActive(false);
        }
        else  // email
        {
            AccountNameLabel.text = JcConnectionHelper.JcLogin.Login;
            AccountTiedButtonCentre.gameObject.SetActive(false);
            AccountChangeButtonCentre.gameObject.SetActive(true);
            AccountChangeButton.gameObject.SetActive(false);
            AccountCreateButton.gameObject.SetActive(true);            
        }
    }

    private void OnToogleAccountChange() {
        // Exactly one of the account container and settingsGroup is visible at a time.
        if (AccountToogle.value)
        {
            AccountGroupContainer.SetActive(true);
            settingsGroup.SetActive(false);
        }
        else
        {
            AccountGroupContainer.SetActive(false);
            settingsGroup.SetActive(true);
        }
    }
  
    protected override void Init()
    {
        base.Init();
        
        // Account labels and buttons are refreshed after the base initialisation.
        UpdateAccountText();
    }

    public override void OnPush()
    {
        base.OnPush();
        // Set by ShowCreateAccount; turning the toggle on switches to the account tab.
        if (showAccountOnStart)
            AccountToogle.value = true;
    }

    public override void OnPop()
    {
        base.OnPop();
        // Cleared on pop, so only the opening right after ShowCreateAccount starts on the account
        // tab.
        showAccountOnStart = false;
    }

    public static void ShowCreateAccount()
    {
        // The flag must be set before the push because OnPush reads it. The push requests the base
        // OptionsScreen type.
        showAccountOnStart = true;
        ScreenController.instance.PushScreen<OptionsScreen>(true);
    }
}
