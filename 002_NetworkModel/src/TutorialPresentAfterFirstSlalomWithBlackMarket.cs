/*
 * Runs the tutorial chain that follows completing one set level. After that level is complete and
 * a second has passed, Activate starts the bank-present flow in parallel. Then, while the black
 * market does not count as shown, it walks the black market steps in order: wait for its pin and
 * screen, guide a crate purchase, require extra Again clicks, then the Complete click. It ends
 * with the Slalom2 tip. The bank and black market steps each add their tip name to the profile's
 * TipsShowed and save the profile.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialPresentAfterFirstSlalomWithBlackMarket : TutorialBase
{
    public LevelData completedLevel;
    public MoneyPack moneyPresent;

    public const string BLACK_MARKET_TIP = "blackMarket";
    public const string BANK_PRESENT = "bankPresent";
    /// <summary>
    /// Also true when MapPinBlackMarket.ShowFree reports true, in which case the black market loop
    /// in Activate is skipped.
    /// </summary>
    public static bool isBlackMarketShowed
    {
        get
        {
            return TipWasShowed(BLACK_MARKET_TIP) || MapPinBlackMarket.ShowFree();
        }
    }

    /// <summary>
    /// Waits for a bank screen showing common money that has stopped animating, then swaps the
    /// first pack's contents for the tutorial present. Input is opened on that pack until it is
    /// clicked.
    /// </summary>
    System.Collections.IEnumerator BankPresent()
    {
        if (!TipWasShowed(BANK_PRESENT))
        {
            while (ScreenController.instance == null)
            {
                yield return null;
            }

            var screenBank = ScreenController.instance.GetScreen<BankScreen>(true);
            // Leaves only when the bank shows the common currency and is not animating one frame
            // later; otherwise it waits for a different screen and tries again.
            while (true)
            {
                yield return WaitForScreen<BankScreen>();

                if (screenBank.moneyType == Money.Type.Common)
                {
                    yield return null;

                    if (!screenBank.isAnimated)
                    {
                        break;
                    }
                }

                yield return WaitForAnotherScreen("Bank");
            }

            GameEvents.Push(GameEvents.Event.TutorialBankScreenOpen);

            var firstPack = screenBank.FirstBankElement.GetComponent<MoneyPackButton>();
            // The pack's own MoneyPack is kept so it can be put back after the present is granted.
            var save = firstPack.MoneyPack;
            firstPack.MoneyPack = moneyPresent;
            MenuTips.ShowMenuTip(MenuTips.TipType.BankPresent);

            GSGroupGameEvents.LogEvent("TutorBuySoftPack", true);

            ScreenController.ScreenInput.SetColliderInput(firstPack.GetComponent<BoxCollider>(),true);
            if (Settings.TvVersion)
                yield return StartCoroutine(SelectControlOnScreenTVOS(screenBank, firstPack.gameObject));

            bool wasBought = false;
            // A flag set by the click handler ends the wait. A joystick key binding lets a
            // controller press the same button and is destroyed afterwards.
            firstPack.onClick.Add(new EventDelegate(delegate { wasBought = true; }));

            UIKeyBinding keyBinding = firstPack.gameObject.AddComponent<UIKeyBinding>();
            keyBinding.keyCode = KeyCode.JoystickButton0;

            while (!wasBought)
            {
                yield return null;
            }
            Destroy(keyBinding);

            GameEvents.Push(GameEvents.Event.TutorialMoneyPackEarned);


            firstPack.onClick.Clear();
            // Handlers are cleared before the present's money is added and the original pack
            // restored, so later clicks no longer set the tutorial flag.
            firstPack.MoneyPack.money.AddIt();
            firstPack.MoneyPack = save;
            Settings.Instance.profile.CareerData.TipsShowed.Add(BANK_PRESENT);
            Settings.Instance.SaveProfile();
            // get player to main screen
            MenuTips.HideMenuTip(MenuTips.TipType.BankPresent);
            // Returns to the map screen if it is on the stack, else to the garage, else pops one
            // screen.
            var screens = ScreenController.instance;
            if (screens.ScreenInStack<MapScreen>())
            {
                screens.PopScreenTo<MapScreen>();
            }
            else if (screens.ScreenInStack<GarageMenu>())
            {
                screens.PopScreenTo<GarageMenu>();
            }
            else
            {
                screens.PopScreen(1);
            }
        }

    }

    /// <summary>
    /// Polls every 0.1 s until the map's black market pin exists and is available, then waits for
    /// the black market screen.
    /// </summary>
    System.Collections.IEnumerator BlackMarketPin()
    {
        while (ScreenController.instance == null)
        {
            yield return null;
        }

        var screenMap = ScreenController.instance.GetScreen<MapScreen>(true);
        var wait01 = new WaitForSeconds(0.1f);

        var pinBlackMarket = screenMap.blackMarketPin;
        while (pinBlackMarket == null || !pinBlackMarket.isAvailable)
        {
            yield return wait01;
        }

        yield return StartCoroutine(WaitForScreen<BlackMarketScreen>());
    }

    System.Collections.IEnumerator BlackMarketScreen()
    {
        GameEvents.Push(GameEvents.Event.TutorialBlackMarketOpen);
        MenuTips.ShowMenuTip(MenuTips.TipType.BlackMarket);

        var blackMarketScreen = ScreenController.instance.GetScreen<BlackMarketScreen>(true);

        GSGroupGameEvents.LogEvent("TutorBlackMarketSteelCrate1", true);

        // Tops up the common fund: 9000 becomes 24000, while a fund of 15001 is left unchanged.
        if (Settings.Instance.fund.common <= 15000D)
        {
            new Money(15000D, 0D).AddIt();
        }

        ScreenController.ScreenInput.SetInput(blackMarketScreen.ironX1Pack.button, true);

        blackMarketScreen.forTutor = true;

        blackMarketScreen.Repaint();

        if (Settings.TvVersion)
        {
            yield return StartCoroutine(SelectControlOnScreenTVOS(blackMarketScreen, blackMarketScreen.ironX1Pack.button));
        }

        yield return StartCoroutine(WaitForScreen<BlackMarketRewardScreen>());
        var blackMarketRewardScreen = ScreenController.instance.GetScreen<BlackMarketRewardScreen>(true);

        // Both screens now carry the tutorial flag, and BlackMarketRewardComplete clears them
        // after the Complete click.
        blackMarketRewardScreen.forTutor = true;

        blackMarketScreen.StartTimersFromTutor();
        Settings.Instance.profile.CareerData.TipsShowed.Add(BLACK_MARKET_TIP);
        Settings.Instance.SaveProfile();
    }

    /// <summary>
    /// Holds the player on the reward screen until the Again button has been clicked enough times.
    /// After each click, once the win popup closes, the tip is shown again.
    /// </summary>
    System.Collections.IEnumerator BlackMarketRewardAgain()
    {
        const int c_countAgain = 1;

        CarInfoDesk.Instance.bankButtonEnable = false;

        var blackMarketRewardScreen = ScreenController.instance.GetScreen<BlackMarketRewardScreen>(true);
        TvOSInputController controllerRewardScreen = null;
        if(Settings.TvVersion)
        {
            controllerRewardScreen = blackMarketRewardScreen.GetComponent<TvOSInputController>();
            controllerRewardScreen.enableInput = false; 
            controllerRewardScreen.ResetController();
        }

        bool waitAgainClick = true;
        int countAgain = c_countAgain;
        // countAgain starts at 1 and drops by one per click. The first click takes it to 0 and the
        // second to -1, which clears waitAgainClick, so two clicks are needed.
        EventDelegate againHandler = new EventDelegate(() => { if ((--countAgain) < 0) waitAgainClick = false; });

        ScreenInputSupport.SetInput(blackMarketRewardScreen, false);
        if(Settings.TvVersion)
        {
            controllerRewardScreen.enableInput = false;
            controllerRewardScreen.ResetController();
        }

        yield return new WaitForSeconds(1.0f);

        MenuTips.ShowMenuTip(MenuTips.TipType.BlackMarketRewardAgain);

        GSGroupGameEvents.LogEvent("TutorBlackMarketSteelCrate2", true);

        ScreenInputSupport.SetInput(blackMarketRewardScreen, false);
        ObjectExtensions.RemoveOnClick(blackMarketRewardScreen.btnAgain, againHandler);
        ObjectExtensions.AddOnClick(blackMarketRewardScreen.btnAgain, againHandler);
        ScreenInputSupport.SetInput(blackMarketRewardScreen.btnAgain, true);
        if (Settings.TvVersion)
            yield return SelectControlOnScreenTVOS(blackMarketRewardScreen, blackMarketRewardScreen.btnAgain);

        // count snapshots countAgain, so a difference means a click happened since the last pass.
        // That triggers the hide, a one-second pause and a re-show of the tip.
        int count = countAgain;
        BlackMarketWinPopUp blackMarketWinPopUp = ScreenController.instance.GetScreen<BlackMarketWinPopUp>(true);

        while (waitAgainClick)
        {
            // Each click may open the win popup, and nothing proceeds while it is showing.
            while (blackMarketWinPopUp.isShowed)
            {
                yield return null;
            }

            if (count != countAgain)
            {
                count = countAgain;

                ScreenInputSupport.SetInput(blackMarketRewardScreen, false);
                if(Settings.TvVersion)
                {
                    controllerRewardScreen.enableInput = false;
                    controllerRewardScreen.ResetController();
                }

                MenuTips.HideMenuTip(MenuTips.TipType.BlackMarketRewardAgain);

                yield return new WaitForSeconds(1.0f);

                MenuTips.ShowMenuTip(MenuTips.TipType.BlackMarketRewardAgain);

                GSGroupGameEvents.LogEvent("TutorBlackMarketSteelCrate3", true);

                ScreenInputSupport.SetInput(blackMarketRewardScreen.btnAgain, true);
                if (Settings.TvVersion)
                    yield return StartCoroutine(SelectControlOnScreenTVOS(blackMarketRewardScreen, blackMarketRewardScreen.btnAgain));
            }

            yield return null;

            CarInfoDesk.Instance.bankButtonEnable = false;
        }

        ObjectExtensions.RemoveOnClick(blackMarketRewardScreen.btnAgain, againHandler);
    }

    /// <summary>
    /// Shows the completion tip and leaves only the Complete button usable. After its click it
    /// clears both tutorial flags and re-enables the bank button.
    /// </summary>
    System.Collections.IEnumerator BlackMarketRewardComplete()
    {
        var blackMarketRewardScreen = ScreenController.instance.GetScreen<BlackMarketRewardScreen>(true);
        

        yield return new WaitForSeconds(0.3f);

        MenuTips.ShowMenuTip(MenuTips.TipType.BlackMarketComplete);

        GSGroupGameEvents.LogEvent("TutorBlackMarketSteelCrate4", true);

        yield return null;

        ScreenInputSupport.SetInput(blackMarketRewardScreen, false);
        ScreenInputSupport.SetInput(blackMarketRewardScreen.btnAgain, false);
        ScreenInputSupport.SetInput(blackMarketRewardScreen.btnComplete, true);

        CarInfoDesk.Instance.bankButtonEnable = false;

        if (Settings.TvVersion)
            yield return StartCoroutine(SelectControlOnScreenTVOS(blackMarketRewardScreen, blackMarketRewardScreen.btnComplete.gameObject));

            bool waitCompleteClick = true;
        EventDelegate completeEventHandler = new EventDelegate(() => { waitCompleteClick = false; });
        ObjectExtensions.AddOnClick(blackMarketRewardScreen.btnComplete, completeEventHandler);

        while (waitCompleteClick)
        {
            yield return null;
        }
        var blackMarketScreen = ScreenController.instance.GetScreen<BlackMarketScreen>(true);

        blackMarketScreen.forTutor = false;

        blackMarketRewardScreen.forTutor = false;

        CarInfoDesk.Instance.bankButtonEnable = true;

        GSGroupGameEvents.LogEvent("TutorialComplete", true);
    }

    /// <summary>
    /// Loops until Slalom2 is recorded, waiting for the map screen each time. With an available
    /// slalom pin selected and the car class check passing, it shows the tip and makes the back
    /// button pop to the garage while the tip stays up.
    /// </summary>
    System.Collections.IEnumerator Slalom2()
    {
        while (!TipWasShowed(MenuTips.TipType.Slalom2))
        {
            yield return StartCoroutine(WaitForScreen<MapScreen>());

            MapScreen screenMap = ScreenController.instance.GetScreen<MapScreen>(true);
            MapPin pin = screenMap.mapSelector.currentMap.currentPin;

            if (pin && pin.isAvailable && pin.gameMode == MapPin.GameMode.Slalom && screenMap.carClassCheck)
            {
                GameEvents.Push(GameEvents.Event.TutorialEliteRaces);
                MenuTips.ShowMenuTip(MenuTips.TipType.Slalom2);

                ScreenInputSupport.SetInput(ScreenController.instance.GetScreen<MapScreen>(true), true);
                EventDelegate popHandle = new EventDelegate(() => { ScreenController.instance.PopScreenTo<GarageMenu>(); });
                var backButton = CarInfoDesk.Instance.backButton;
                ObjectExtensions.AddOnClick(backButton, popHandle);

                // Waits while the tip screen is up, difficulty index 0 is selected and the
                // selected pin is still slalom; any change ends the wait.
                while (IsScreen<MenuTips>() && screenMap.difficultySelector.selected == 0 && screenMap.mapSelector.currentMap.currentPin.gameMode == MapPin.GameMode.Slalom)
                {
                    yield return null;
                }

                ObjectExtensions.RemoveOnClick(backButton, popHandle);

                // Leaving with difficulty 0 still selected removes Slalom2 from TipsShowed, so the
                // tip returns on a later pass; this happens only while the active scene is loaded.
                if (screenMap.difficultySelector.selected == 0 )
                {
                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().isLoaded)
                    {
                        Settings.Instance.profile.CareerData.TipsShowed.Remove(MenuTips.TipType.Slalom2.ToString());
                        Settings.Instance.SaveProfile();
                    }
                }
                
                MenuTips.HideMenuTip(MenuTips.TipType.Slalom2);
            }
            yield return null;
        }
    }
    protected override System.Collections.IEnumerator Activate()
    {
        var lvlName = completedLevel.name;
        while (!LevelsSequence.LevelIsComplete(lvlName))
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.0f);

        GameEvents.Push(GameEvents.Event.TutorialNoMoneyInfo);

        // Started without waiting, so the bank flow runs alongside the black market steps.
        StartCoroutine(BankPresent());

        while (!isBlackMarketShowed)
        {
            // Each step is awaited as a nested coroutine, so they run strictly in order, and the
            // whole chain repeats while isBlackMarketShowed stays false.
            yield return BlackMarketPin();
            yield return BlackMarketScreen();
            yield return BlackMarketRewardAgain();
            yield return BlackMarketRewardComplete();
        }

        yield return Slalom2();
    }

    /// <summary>
    /// Repaints the black market, starts its timers and records BLACK_MARKET_TIP without the guided
    /// steps.
    /// </summary>
    void StartBlackMarket()
    {
        var blackMarketScreen = ScreenController.instance.GetScreen<BlackMarketScreen>(true);
        blackMarketScreen.Repaint();
        blackMarketScreen.StartTimersFromTutor();
        Settings.Instance.profile.CareerData.TipsShowed.Add(BLACK_MARKET_TIP);
        Settings.Instance.SaveProfile();
    }


}
