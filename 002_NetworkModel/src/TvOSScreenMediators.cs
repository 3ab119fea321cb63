using UnityEngine;

// The screens' own TV mediators: each puts the first focus on the control a player of that screen
// starts with (see TvOSScreenMediator). Screens whose first control is the controller's own first
// active target (selectedOnStart, else any) use the base mediator's choice.

/// <summary>Map: the race button.</summary>
public class TvOSMapScreenMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((MapScreen)screen).raceButton.gameObject; }
}

/// <summary>Upgrade screen: the selected part card, else the race button.</summary>
public class TvOSUpgradeScreenMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl()
    {
        var s = (UpgradeScreen)screen;
        var part = s.upgradePartSelector.current;
        return part != null && part.gameObject.activeInHierarchy ? part.gameObject : s.raceBtn.gameObject;
    }
}

/// <summary>Car list: the list of cars.</summary>
public class TvOSCarListScreenMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((CarListScreen)screen).carList.gameObject; }
}

/// <summary>Workshop: the button that completes the job, again once a done job shows it (or its slots empty).</summary>
public class TvOSWorkshopMediator : TvOSScreenMediator
{
    public override void Init(IScreen screen, TvOSInputController controller)
    {
        base.Init(screen, controller);
        ((WorkshopScreen)screen).onStateChanged += state =>
        {
            if (state == WorkshopScreen.State.CompleteTimer || state == WorkshopScreen.State.EmptySlots)
                Focus();
        };
    }

    protected override GameObject FirstControl() { return ((WorkshopScreen)screen).completeBtn.gameObject; }
}

/// <summary>Underground: the selected opponent, else the race button.</summary>
public class TvOSUndergroundScreenMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl()
    {
        var s = (UndergroundScreen)screen;
        var opponent = s.opponentList != null ? s.opponentList.current : null;
        return opponent != null && opponent.enabled ? opponent.gameObject : s.raceButton.gameObject;
    }
}

/// <summary>Race result: the next button.</summary>
public class TvOSResultScreenMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((ResultScreen)screen).buttonNext.gameObject; }
}

/// <summary>Online ladder: the race button.</summary>
public class TvOSLadderMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((LadderInit)screen).raceButton.gameObject; }
}

/// <summary>New fame level: its only button (the controller's first target).</summary>
public class TvOSNewFameLevelMediator : TvOSScreenMediator
{
}

/// <summary>Decals: the button that adds a decal.</summary>
public class TvOSDecalScreenMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((CustomizationDecalsScreen)screen).buttonAddDecal.gameObject; }
}

/// <summary>Underground prize: the get button.</summary>
public class TvOSUndergroundPrizeScreenMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((UndergroundPrizeScreen)screen).getButton.gameObject; }
}

/// <summary>Bank: the first pack of the page shown.</summary>
public class TvOSBankScreenMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((BankScreen)screen).FirstBankElement; }
}

/// <summary>Crate rewards: the done button.</summary>
public class TvOSBlackMarketRewardMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((BlackMarketRewardScreen)screen).btnComplete.gameObject; }
}

/// <summary>Black market: the selected crate tab.</summary>
public class TvOSBlackMarketMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl()
    {
        var tab = ((BlackMarketScreen)screen).toggleSelector.current;
        return tab != null ? tab.gameObject : null;
    }
}

/// <summary>Save conflict: the question's own buttons (the controller's first active target).</summary>
public class TvOSSaveDataConflictMediator : TvOSScreenMediator
{
}

/// <summary>
/// Split-screen car choice: each player has a remote and a focus frame of their own; the screen's
/// controller serves the left player (joystick 1) and a second one the right player (joystick 2).
/// </summary>
public class TvOSLocalMultiplayerSelectCarMediator : TvOSScreenMediator
{
    private TvOSInputController rightController;

    public override void Init(IScreen screen, TvOSInputController controller)
    {
        var s = (LocalMultiplayerSelectCarScreen)screen;
        controller.joystickType = Joystick.JoysicId.Joysic1;
        controller.SetTvOSControl(s.tvOsControlLeft);
        if (rightController == null)
        {
            rightController = gameObject.AddComponent<TvOSInputController>();
            rightController.joystickType = Joystick.JoysicId.Joysic2;
            rightController.SetTvOSControl(s.tvOsControlRight);
        }
        base.Init(screen, controller);
        rightController.SetFirstActiveControl();
    }
}

/// <summary>Split-screen result: the next button.</summary>
public class TvOSLocalMultiplayerResultScreenMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((LocalMultiplayerResultScreen)screen).nextBtn.gameObject; }
}

/// <summary>Street race rewards: the button to the upgrades.</summary>
public class TvOSUpgradeShopShowMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((UpgradeShopShow)screen).gotoUpgradeButton.gameObject; }
}

/// <summary>Daily quests: the super box button.</summary>
public class TvOSDailyQuestScreenMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((DailyQuestScreen)screen).getSuperBoxButton.gameObject; }
}

/// <summary>Rims shop: the rim list.</summary>
public class TvOSCustomizationWheelsMediator : TvOSScreenMediator
{
    protected override GameObject FirstControl() { return ((CustomizationWheelsScreen)screen).rimList.gameObject; }
}

/// <summary>On-screen keyboard: the keyboard moves the focus over its keys itself through GetInputController.</summary>
public class TvOSKeyboardMediator : TvOSScreenMediator
{
}
