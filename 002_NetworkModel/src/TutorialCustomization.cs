/*
 * Walks the player through car customization once a given level is complete, as a fixed chain of
 * steps run one after another; a later step starts only after every earlier step has finished.
 * Each step loops until its tip type is recorded as shown. In each pass it waits for a screen,
 * shows a tip, hands the relevant controls to ScreenInput.SetInput and, on TV builds, focuses one
 * of them. Some steps also attach click handlers for the length of the step and detach them once
 * the expected screen or click arrives.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class TutorialCustomization : TutorialBase
{
    [SerializeField] private LevelData completedLevel = null;
    /// <summary>
    /// Amounts passed to Money.AddIt as a new Money when the map-screen step runs.
    /// </summary>
    [SerializeField] private ObscuredInt common = 1000;
    [SerializeField] private ObscuredInt premium = 10;
    protected override System.Collections.IEnumerator Activate()
    {
        // Polls once a second until completedLevel counts as complete, then runs each step in
        // order.
        var lvlName = completedLevel.name;
        while (!LevelsSequence.LevelIsComplete(lvlName))
            yield return _waitForSecond;

        yield return ShowTipOnMapScreen();

        yield return ShowGarage();
        yield return ShowMainColor();
        yield return ShowStock();
        yield return ShowMainDecal();
        yield return ShowDecal();
        yield return ShowDecalButtonClick();
        yield return ShowMainWheels();
    }

    private System.Collections.IEnumerator ShowTipOnMapScreen()
    {
        while (!TipWasShowed(MenuTips.TipType.CustomizationMap))
        {
            // Waits for the map screen, then one more second before steering the player.
            yield return WaitForScreen<MapScreen>();

            yield return _waitForSecond;

            var mapScreen = ScreenController.instance.GetScreen<MapScreen>();
            // The race button effect is switched off while the player is steered to the garage and
            // switched back on after the garage appears.
            mapScreen.EnableRaceButtonFX(false);

            Money.AddIt(new Money(common, premium));

            MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationMap);
            ScreenController.ScreenInput.SetInput(CarInfoDesk.Instance.backButton.gameObject);
            // On TV builds the back button is also focused for controller navigation before the
            // handler is attached.
            if (Settings.TvVersion)
            {
                yield return SelectControlOnScreenTVOS(mapScreen, CarInfoDesk.Instance.backButton);   
            }
            // The back button gets an extra handler that pops the stack to GarageMenu; it is
            // removed once that screen appears, so later back presses no longer jump there.
            var popHandle = new EventDelegate(() => { ScreenController.instance.PopScreenTo<GarageMenu>(); });
            var backButton = CarInfoDesk.Instance.backButton;
            backButton.AddOnClick(popHandle);

            // Waits until GarageMenu is current, whether reached through the back button or any
            // other route.
            yield return WaitForScreen<GarageMenu>();

            backButton.RemoveOnClick(popHandle);
            mapScreen.EnableRaceButtonFX(true);
        }
    }

    private System.Collections.IEnumerator ShowGarage()
    {
        while (!TipWasShowed(MenuTips.TipType.CustomizationGarage))
        {
            // Nothing waits for a click here; if the tip is still not recorded after being shown,
            // the loop shows it again after the next wait.
            yield return WaitForScreen<GarageMenu>();

            MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationGarage);

            var garageMenu = ScreenController.instance.GetScreen<GarageMenu>();
            ScreenController.ScreenInput.SetInput(garageMenu.customButton.gameObject);
                       
            if (Settings.TvVersion)
            {
                yield return SelectControlOnScreenTVOS(garageMenu, garageMenu.customButton);   
            }
        }
    }

    private System.Collections.IEnumerator ShowMainColor()
    {
        while (!TipWasShowed(MenuTips.TipType.CustomizationMainColor))
        {
            yield return WaitForScreen<CustomizationMainScreen>();

            MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationMainColor);

            var customizationScreen = ScreenController.instance.GetScreen<CustomizationMainScreen>();
            ScreenController.ScreenInput.SetInput(customizationScreen.stockButton);

            if (Settings.TvVersion)
            {
                yield return SelectControlOnScreenTVOS(customizationScreen, customizationScreen.stockButton);
            }
            
        }
    }

    private System.Collections.IEnumerator ShowStock()
    {
        while (!TipWasShowed(MenuTips.TipType.CustomizationStock))
        {
            yield return WaitForScreen<CustomizationStockScreen>();

            MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationStock);

            var customizationScreen = ScreenController.instance.GetScreen<CustomizationStockScreen>();
            // Both the colour control and the buy button are passed to SetInput; only the buy
            // button gets TV focus.
            ScreenController.ScreenInput.SetInput(customizationScreen.carColor.gameObject);
            ScreenController.ScreenInput.SetInput(customizationScreen.buyButton.gameObject);
            if (Settings.TvVersion)
            {
                yield return SelectControlOnScreenTVOS(customizationScreen, customizationScreen.buyButton);
            }
            
            // Buying pops the stack back to CustomizationMainScreen, which ends the wait below;
            // the handler is then detached.
            var popHandle = new EventDelegate(() => { ScreenController.instance.PopScreenTo<CustomizationMainScreen>(); });
            var buyButton = customizationScreen.buyButton;
            buyButton.AddOnClick(popHandle);

            yield return WaitForScreen<CustomizationMainScreen>();

            buyButton.RemoveOnClick(popHandle);
        }
    }

    private System.Collections.IEnumerator ShowMainDecal()
    {
        while (!TipWasShowed(MenuTips.TipType.CustomizationMainDecal))
        {
            yield return WaitForScreen<CustomizationMainScreen>();

            MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationMainDecal);

            var customizationScreen = ScreenController.instance.GetScreen<CustomizationMainScreen>();
            ScreenController.ScreenInput.SetInput(customizationScreen.decalButton);
                        
            if (Settings.TvVersion)
            {
                yield return SelectControlOnScreenTVOS(customizationScreen, customizationScreen.decalButton);
            }
        }
    }

    private System.Collections.IEnumerator ShowDecal()
    {
        while (!TipWasShowed(MenuTips.TipType.CustomizationDecal))
        {
            yield return WaitForScreen<CustomizationDecalsScreen>();

            MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationDecal);

            var customizationScreen = ScreenController.instance.GetScreen<CustomizationDecalsScreen>();

            if (Settings.TvVersion)
            {
                yield return SelectControlOnScreenTVOS(customizationScreen, customizationScreen.buttonShowRight);
            }

            // A local flag, set by one handler shared by all three view buttons, ends the wait on
            // the first click of any of them.
            var wasClicked = false;
            var clickHandle = new EventDelegate(() => { wasClicked = true; });

            customizationScreen.buttonShowLeft.AddOnClick(clickHandle);
            customizationScreen.buttonShowRight.AddOnClick(clickHandle);
            customizationScreen.buttonShowTop.AddOnClick(clickHandle);
            ScreenController.ScreenInput.SetInput(customizationScreen.buttonShowLeft.gameObject);
            ScreenController.ScreenInput.SetInput(customizationScreen.buttonShowRight.gameObject);
            ScreenController.ScreenInput.SetInput(customizationScreen.buttonShowTop.gameObject);
            while (!wasClicked)
                yield return null;

            // Detaching afterwards keeps later presses of these buttons from reaching this
            // finished step.
            customizationScreen.buttonShowLeft.RemoveOnClick(clickHandle);
            customizationScreen.buttonShowRight.RemoveOnClick(clickHandle);
            customizationScreen.buttonShowTop.RemoveOnClick(clickHandle);

            MenuTips.HideMenuTip(MenuTips.TipType.CustomizationDecal);
        }
    }

    private System.Collections.IEnumerator ShowDecalButtonClick()
    {
        // The loop checks the last sub-tip, CustomizationDecalApply, so the whole three-part
        // sequence of add, select and apply repeats while that tip is not recorded, even if the
        // earlier tips were.
        while (!TipWasShowed(MenuTips.TipType.CustomizationDecalApply))
        {
            yield return WaitForScreen<CustomizationDecalsScreen>();

            // SetInput gets the add-decal button along with the three view buttons, and TV focus
            // goes to add-decal.
            MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationDecalButtonClick);
            {
                var customizationScreen = ScreenController.instance.GetScreen<CustomizationDecalsScreen>();
                ScreenController.ScreenInput.SetInput(customizationScreen.buttonAddDecal.gameObject);
                ScreenController.ScreenInput.SetInput(customizationScreen.buttonShowLeft.gameObject);
                ScreenController.ScreenInput.SetInput(customizationScreen.buttonShowRight.gameObject);
                ScreenController.ScreenInput.SetInput(customizationScreen.buttonShowTop.gameObject);
                
                if (Settings.TvVersion)
                {
                    yield return SelectControlOnScreenTVOS(customizationScreen, customizationScreen.buttonAddDecal);   
                }
            }
            
            
            // Opening the selection screen switches the tip to CustomizationDecalSelect.
            yield return WaitForScreen<DecalSelestionScreen>();

            MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationDecalSelect);

            var decalSelectionScreen = ScreenController.instance.GetScreen<DecalSelestionScreen>();
            // Picking any decal icon pops back to CustomizationDecalsScreen, which ends the wait
            // below.
            var clickHandler = new System.Action<DecalsListElement>(d =>
            {
                ScreenController.instance.PopScreenTo<CustomizationDecalsScreen>();
            });
            for (int i = 0; i < decalSelectionScreen.decalIcons.Count; i++)
            {
                decalSelectionScreen.decalIcons[i].OnClickElement += clickHandler;
                ScreenController.ScreenInput.SetInput(decalSelectionScreen.decalIcons[i].gameObject);
            }
            if (Settings.TvVersion)
            {
                // The TV path focuses the first icon, so it needs at least one entry in
                // decalIcons.
                yield return SelectControlOnScreenTVOS(decalSelectionScreen, decalSelectionScreen.decalIcons[0].gameObject);
            }
            yield return WaitForScreen<CustomizationDecalsScreen>();

            // Handlers come off every icon after returning, so later picks on this screen do not
            // pop the stack again.
            for (int i = 0; i < decalSelectionScreen.decalIcons.Count; i++)
            {
                decalSelectionScreen.decalIcons[i].OnClickElement -= clickHandler;
            }
            {
                // Yields one frame even though the previous wait already reached this screen, then
                // shows the apply tip.
                yield return WaitForScreen<CustomizationDecalsScreen>();
                MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationDecalApply);

                var customizationScreen = ScreenController.instance.GetScreen<CustomizationDecalsScreen>();
                // Unlike the previous part, this waits for a click on buyButton through a local
                // flag instead of a screen change.
                var wasClicked = false;
                var clickHandle = new EventDelegate(() => { wasClicked = true; });
                var buyButton = customizationScreen.buyButton;
                buyButton.AddOnClick(clickHandle);
                
                ScreenController.ScreenInput.SetInput(buyButton.gameObject);
                ScreenController.ScreenInput.SetInput(customizationScreen.carTapZone);
                
                if (Settings.TvVersion)
                {
                    yield return SelectControlOnScreenTVOS(customizationScreen, buyButton);
                }

                while (!wasClicked)
                    yield return null;

                buyButton.RemoveOnClick(clickHandle);                
            }
            // After the apply click, the tip is hidden and the stack is popped to
            // CustomizationMainScreen, where the wheels step waits.
            MenuTips.HideMenuTip(MenuTips.TipType.CustomizationDecalApply);
            ScreenController.instance.PopScreenTo<CustomizationMainScreen>();
        }
    }
    private System.Collections.IEnumerator ShowMainWheels()
    {
        while (!TipWasShowed(MenuTips.TipType.CustomizationMainWheels))
        {
            yield return WaitForScreen<CustomizationMainScreen>();

            MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationMainWheels);

            var customizationScreen = ScreenController.instance.GetScreen<CustomizationMainScreen>();
            // Both the rims and custom buttons are passed to SetInput; TV focus goes to rims.
            ScreenController.ScreenInput.SetInput(customizationScreen.rimsButton);
            ScreenController.ScreenInput.SetInput(customizationScreen.customButton);
            if (Settings.TvVersion)
            {
                yield return SelectControlOnScreenTVOS(customizationScreen, customizationScreen.rimsButton);
            }
        }
    }
    
    /// <summary>
    /// One instance is shared by every one-second wait in this class.
    /// </summary>
    private static readonly WaitForSeconds _waitForSecond = new WaitForSeconds(1);
}
