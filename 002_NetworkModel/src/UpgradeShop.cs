/*
 * Shop screen that lists the upgrade packs for the car class picked in a toggle selector and sells
 * them. On enable it selects the player's current class and repaints. Awake binds each UI slot
 * once to its index in currentPacks. A click spends the price, rolls and shuffles the pack's
 * rewards, applies them, pushes UpgradeShopShow with them and pushes an analytics event. If
 * spending fails, the bank opens instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class UpgradeShop : IScreen
{
    [Serializable]
    public class UiPack 
    {
        public UILabel title;
        public UIButton button;
        public GameObject root;
    }

    public ToggleSelector carClasses;

    public UpgradePacks packs;

    public List<InfoCarData.CarClass> classList = new List<InfoCarData.CarClass>();
    public List<UiPack> uiPacks = new List<UiPack>();
    public UpgradeShopShow upgradeShopShow;

    /// <summary>
    /// carClasses.selected indexes classList, so the toggle order and the classList order must
    /// match.
    /// </summary>
    public InfoCarData.CarClass currentClass { get { return classList[carClasses.selected]; } }
    public List<UpgradePack> currentPacks { 
        get {
            return packs.GetPackByClass(currentClass);
        } 
    }

    void Awake()
    {
        carClasses.AddListener(Repaint);
        for (int i = 0; i < uiPacks.Count; ++ i) {
            // Copies the loop variable so that each closure keeps its own slot index.
            int idx = i;
            uiPacks[i].button.onClick.Add(new EventDelegate(() => { OnClick(idx); }));
        }
    }

    void OnEnable()
    {
        var curClass = InfoCarData.CurrentCarClass();
        // FindIndex returns -1 when the current class is not in classList.
        carClasses.selected = classList.FindIndex(a => a == curClass);

        Repaint();
    }

    public void Repaint()
    {
        var list = currentPacks;
        for (int i = 0; i < uiPacks.Count; ++i) {
            var pack = uiPacks[i];
            // UI slots beyond the pack count are hidden, and packs beyond the slot count are not
            // shown.
            pack.root.SetActive(i < list.Count);
            if (i >= list.Count) {
                continue;
            }
            var current = list[i];
            pack.title.text = current.title;
            // The price text goes to the first UILabel found under the button.
            pack.button.GetComponentInChildren<UILabel>().text = current.price.ToString(" ", true);
        }
    }

    void EmitFlurryEvents(UpgradePack pack)
    {
        var attribs = new List<Tuple<string,string>>()
        {
            new Tuple<string,string>("Lvl", Fame.instance.level.ToString()),
            new Tuple<string,string>("StoryRace", Career.currentChapter.ToString() + "_" + Career.CurrentProgress(LevelsSequence.RaceEventMode.Story)),
            new Tuple<string,string>("DivisionRace", Career.currentChapter.ToString() + "_" + Career.CurrentProgress(LevelsSequence.RaceEventMode.Division))
        };

        // Which event is sent depends on the exact pack title; any other title sends no event.
        if ( "Custom" == pack.title )
            GameEvents.Push(GameEvents.Event.BuyUpgradePackCustom, attribs, false);
        else if ( "Street" == pack.title )
            GameEvents.Push(GameEvents.Event.BuyUpgradePackStreet, attribs, false);
        else if ( "Race" == pack.title )
            GameEvents.Push(GameEvents.Event.BuyUpgradePackRace, attribs, false);
        else if ( "Pro" == pack.title )
            GameEvents.Push(GameEvents.Event.BuyUpgradePackPro, attribs, false);
    }

    public void OnClick(int btnIdx)
    {
        var pack = currentPacks[btnIdx];
        // Rewards are rolled and applied only after SpendIt succeeds.
        if (pack.price.SpendIt(Money.SpendType.UpgradePack)) {

            var rewards = pack.GetRewards();
            // The same shuffled list is both applied and handed to the show screen, so the display
            // order matches what was granted.
            rewards = rewards.Shuffle().ToList();
            LevelData.ApplyRewards(rewards);
            
            // rewards is set before PushScreen so the show screen's OnEnable coroutine reads this
            // purchase's rewards.
            var screen = ScreenController.instance.GetScreenByName<UpgradeShopShow>(upgradeShopShow.name, true);
            screen.rewards = rewards;
            ScreenController.instance.PushScreen(screen.name, true, true);

            EmitFlurryEvents(pack);
        } else {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.UpgradeShop, pack.price);
        }
    }

    
}
