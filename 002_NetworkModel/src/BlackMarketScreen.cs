/*
 * Runs the crate shop with iron packs paid in Common money and platinum packs paid in Premium
 * money, each with x1 and x10 buttons and a free button. Paid buttons go through buyCrate, which
 * spends money and falls back to the bank screen. Free buttons either hand out saved championship
 * and daily-quest crates or grant the timed free pack. Both paths end in getCrate, which builds
 * the reward list, applies each reward and hands the result to BlackMarketRewardScreen through its
 * fields and Repaint. Regular draws walk the reward table with a cursor kept in the profile's
 * Blackmarket info, while tutorial draws use their own cursor. Repaint refreshes the free buttons,
 * chance counter and blueprint labels from timers and profile data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlackMarketScreen : IScreen {

    public const string TEXTURE_PATH = "LoadingTextures/Char_Petrov";
    /// <summary>
    /// Chance that a multi-crate pack gets one more random slot turned into a blueprint.
    /// </summary>
    public const float SECOND_CRATE_PROBABILITY = 0.5f;

    [SerializeField][Space(10)] private BlackMarketPacks blackMarketPacks;

    [SerializeField][Space(10)] private BlackMarketRewards blackMarketRewardsTutor;
    [SerializeField]    private BlackMarketRewards blackMarketRewards;
    [SerializeField]    private BlackMarketRewards blackMarketRewardsPlatinum;

    [Header("Iron")]
    public FreePack ironFreePack;
    public UiPack ironX1Pack;
    public UiPack ironX10Pack;

    [Header("Platinum")]
    public FreePack platinumFreePack;
    public UiPack platinumX1Pack;
    public UiPack platinumX10Pack;

    [Space(10)]
    [SerializeField] public ToggleSelector toggleSelector;

    public string FREE_TXT = "FREE";
    public string GET_TXT = "GET";

    [SerializeField] private UITexture montyTexture;

    public event Action OnRepaint;

    private int tutorIndex;
    private string chanceTxt;

    public NetworkModel.BlackMarketInfo blackMarket => Settings.Instance.profile.ProgressEvents.Blackmarket;
    public bool forTutor { get; set; }
    private BlackMarketTimer blackMarketTimer => BlackMarketTimer.instance;

    private BlackMarketRewards GetBlackMarketRewards(BlackMarketPack pack)
    {
        // The tutorial table is used for any price type. Otherwise Premium packs draw from the
        // platinum table and all other packs from the regular one.
        if(forTutor) return blackMarketRewardsTutor;
        return pack.priceType == Money.Type.Premium ? blackMarketRewardsPlatinum : blackMarketRewards;
    }

    private void Awake() {
        SubscribePackButton(ironX1Pack, blackMarketPacks.ironX1);
        SubscribePackButton(ironX10Pack, blackMarketPacks.ironX10);
        SubscribePackButton(platinumX1Pack, blackMarketPacks.platinumX1);
        SubscribePackButton(platinumX10Pack, blackMarketPacks.platinumX10);
        // Each free button uses its x1 pack as the template and passes in the matching timer
        // start.
        UIEventListener.Get(ironFreePack.button).onClick += go => onClickFree(ironFreePack, blackMarketPacks.ironX1, StartIronTimer);
        UIEventListener.Get(platinumFreePack.button).onClick += go => onClickFree(platinumFreePack, blackMarketPacks.platinumX1, StartPlatinumTimer);
        // Finished timers trigger a repaint, which swaps the x1 buy button back to the free
        // button.
        ironFreePack.timer.OnComplete += Repaint;
        platinumFreePack.timer.OnComplete += Repaint;
        // The label text is kept as the format template for the chance counter. Awake runs before
        // the first OnEnable Repaint overwrites the label.
        chanceTxt     = ironFreePack.countChancesText.text;
    }

    private BlackMarketRewardScreen showScreen;
    private void Start() {
        // getCrate writes into this reference, so crates can only be handed out after Start has
        // run.
        showScreen = ScreenController.instance.GetScreen<BlackMarketRewardScreen>();
        showScreen.OnAgainBtnClick += ShowScreen_OnAgainBtnClick;
    }

    private void SubscribePackButton(UiPack ui, BlackMarketPack pack) {
        UIEventListener.Get(ui.button).onClick += go => onBuyCrate(pack);
        // Prices are written once when buttons are wired and are not refreshed by Repaint.
        ui.price.text                          =  pack.price.ToString(isPr: true);
    }

    /// <summary>
    /// Written by BlackMarketRewardScreen.Repaint from the pack's price type.
    /// </summary>
    static public PackType selectPackOnStart = PackType.None;

    private void OnEnable() {
        Repaint();
        // Hides processing indicators that may still be visible from an earlier visit.
        if(ironFreePack.processingObject)
            ironFreePack.processingObject.SetActive(false);
        if(platinumFreePack.processingObject)
            platinumFreePack.processingObject.SetActive(false);
    }

    private void OnValidate() {
        blackMarketPacks.MustBeNotNull("");
        blackMarketRewards.MustBeNotNull("");
        blackMarketRewardsPlatinum.MustBeNotNull("");
    }

    [Serializable]
    public class UiPack {
        public UILabel     price;
        public GameObject button;
    }

    [Serializable]
    public class FreePack {
        public GameObject button;
        public UILabel    buttonLabel;
        public CustomTimer      timer;
        public UILabel    outFreeTxt;
        public UILabel    getFreeText;
        public UILabel    countChancesText;
        public UILabel    freePackForChampionshipLabel;
        public GameObject garantBlueprintTxt;
        public GameObject noBlueprintTxt;
        public GameObject processingObject;

        public void ExistBluePrint(bool exist) {
            if (garantBlueprintTxt) {
                garantBlueprintTxt.SetActive(exist);
            }
            if (noBlueprintTxt) {
                noBlueprintTxt.SetActive(!exist);
            }
        }
    }

    public enum PackType {
        None     = 0,
        Iron     = 1,
        Platinum = 2
    }

    public void Repaint() {
        // The portrait texture is loaded on the first repaint only.
        if (montyTexture.mainTexture == null) {
            montyTexture.mainTexture = ResourcesLoader.Load<Texture>(TEXTURE_PATH);
        }
        
        // The iron free button appears when its timer has finished or championship iron crates are
        // waiting.
        SetFreeButton(ironFreePack, ironX1Pack, blackMarketTimer.IsIronTimerComplete, Championship.ChampionshipResult.IronCrates > 0);

        // The platinum free button appears when championship or daily-quest platinum crates are
        // waiting.
        var olwForIron = Championship.ChampionshipResult.PlatinumCrates > 0 || Settings.Instance.profile.CareerData.DailyQuest.PlatinumCrates > 0;
        SetFreeButton(platinumFreePack, platinumX1Pack, blackMarketTimer.IsPlatinumTimerComplete, olwForIron);
        
        UpdateBlueprintLabel(ironFreePack,false);
        UpdateBlueprintLabel(platinumFreePack,true);
        
        var maxChances = 5;
        // Shows chances left out of five, e.g. IronChances 2 formats the localized template with 3
        // and 5.
        ironFreePack.countChancesText.text =   string.Format(LocaleContainer.Process(chanceTxt), maxChances - blackMarket.IronChances, maxChances);
        // The out-of-free label appears only when IronChances is negative and no championship iron
        // crates are waiting.
        ironFreePack.outFreeTxt.gameObject.SetActive(blackMarket.IronChances < 0 && Championship.ChampionshipResult.IronCrates == 0);

        // If the selected tab became hidden, the first visible one is selected.
        if (!toggleSelector.current.isActiveAndEnabled) {
            toggleSelector.SelectFirstActive();
        }

        OnRepaint?.Invoke();
    }

    private void UpdateBlueprintLabel(FreePack freePack, bool platinum)
    {
        var exist = BlackMarketInfo.AvailableBlueprint(platinum);
        freePack.ExistBluePrint(exist);
    }

    public void StartTimersFromTutor() {
        // Picks a random index into the regular reward table and passes it to the timer.
        var index = UnityEngine.Random.Range(0, blackMarketRewards.Count);
        blackMarketTimer.StartTimersFromTutor(index);
    }

    private void getCrate(BlackMarketPack pack) {
        var rewards = GetRewardsForCurrentPack(pack);

        // Each reward is applied before the next is checked. Once a blueprint completes its car,
        // every later blueprint in the list becomes a copy of the first non-blueprint reward
        // before it is applied.
        for (int i = 0; i < rewards.Count; i++) {
            var r = rewards[i];
            r.Apply(false);

            if (r.type == Reward.Type.Blueprint && CarBlueprints.IsAllPartsCollected(r.carName)) {
                for (int j = i + 1; j < rewards.Count; j++) {
                    if (rewards[j].type == Reward.Type.Blueprint) {
                        rewards[j] = new Reward(rewards.Find(n => n.type != Reward.Type.Blueprint));
                    }
                }
            }
        }

        // The fields must be set before Repaint, which reads them. The object is activated first
        // because Repaint starts a coroutine on it.
        showScreen.screenType = BlackMarketRewardScreen.ScreenType.BlackMarketReward;
        showScreen.rewards    = rewards;
        showScreen.pack       = pack;

        if (!showScreen.gameObject.activeSelf) {
            showScreen.gameObject.SetActive(true);
        }

        showScreen.Repaint();
        EventsServer.onOpenBlackMarketBox(pack);
    }

    private List<Reward> GetRewardsForCurrentPack(BlackMarketPack pack)
    {
        var blackMarketRewards = GetBlackMarketRewards(pack);
        var rewards = new List<Reward>();

        bool isPlatinumBluePrint = pack.priceType == Money.Type.Premium;

        // Tutorial draws take table entries in order and wrap around, e.g. a 3-entry table gives
        // 0, 1, 2, 0. They get no blueprint check or shuffle.
        if (forTutor) {
            for (int i = 0; i < pack.count; i++) {
                var index = tutorIndex++ % blackMarketRewards.Count;
                // Resetting after the end keeps tutorIndex inside the table.
                if (tutorIndex >= blackMarketRewards.Count) {
                    tutorIndex = 0;
                }
                
                var reward = new Reward(blackMarketRewards.Get(index)); 
                reward.isPlatinumBluePrint = isPlatinumBluePrint;
                rewards.Add(reward);
            }
        } else {
            var count = pack.count;

            while (count > 0) {
                // Advances the saved cursor one entry per step and wraps it, so draws continue
                // across purchases. For example, a cursor of 8 in a 10-entry table gives 9, 0, 1
                // for three crates. Blueprint entries are passed over without using up a crate
                // when no blueprint is available.
                var index = (blackMarket.DropItemIndex + 1) % blackMarketRewards.Count;
                blackMarket.DropItemIndex = index;

                var rewardTmp = blackMarketRewards.Get(index);

                if (rewardTmp.type == Reward.Type.Blueprint &&
                    !BlackMarketInfo.AvailableBlueprint(isPlatinumBluePrint)) {
                } else {
                    var reward = new Reward(rewardTmp);
                    reward.isPlatinumBluePrint = isPlatinumBluePrint;
                    rewards.Add(reward);
                    count--;
                }
            }

            // Blueprints may then be forced in, and the list is shuffled so the drawn order is not
            // shown.
            CheckBluePrintInPack(rewards);
            rewards = rewards.Shuffle();
        }

        return rewards;
    }

    private void CheckBluePrintInPack(List<Reward> rewards) {
        // Single-crate packs are left alone. Larger packs with no blueprint get one, and then
        // there is a further 50% chance of one more.
        if (rewards.Count <= 1) return;
        if (!rewards.Exists(r => r.type == Reward.Type.Blueprint)) {
            AddRandomBlueprintToRewardList(rewards);
        }

        // Random.value below 0.5 adds the extra blueprint, which may land on a slot that is
        // already a blueprint.
        var probability = UnityEngine.Random.value;

        if (probability < SECOND_CRATE_PROBABILITY) {
            AddRandomBlueprintToRewardList(rewards);
        }
    }

    private void AddRandomBlueprintToRewardList(List<Reward> rewards) {
        // Overwrites a random slot with a bare blueprint reward that keeps only that slot's
        // platinum flag. Nothing changes when no blueprint is available for that tier.
        var randomRewardIndex = UnityEngine.Random.Range(0, rewards.Count);
        var isPlatinum = rewards[randomRewardIndex].isPlatinumBluePrint;
        var isValidCar = BlackMarketInfo.AvailableBlueprint(isPlatinum);

        if (isValidCar) {
            rewards[randomRewardIndex] = new Reward {type = Reward.Type.Blueprint, isPlatinumBluePrint = isPlatinum};
        }
    }

    private void SetFreeButton(FreePack freePack, UiPack uiPack, bool isCompleted, bool forChamp) {
        // Championship crates count as a finished timer. The free button replaces the x1 buy
        // button and reads GET for championship crates and FREE otherwise.
        isCompleted |= forChamp;
        uiPack.button.gameObject.SetActive(!isCompleted);
        freePack.button.gameObject.SetActive(isCompleted);
        freePack.freePackForChampionshipLabel.gameObject.SetActive(forChamp);
        freePack.timer.gameObject.SetActive(false);
        freePack.getFreeText.gameObject.SetActive(false);
        freePack.buttonLabel.text = forChamp ? GET_TXT : FREE_TXT;
    }
    

    private void StartIronTimer() {
        // Starting a timer repaints so the x1 buy button returns in place of the free one.
        blackMarketTimer.StartIronTimer();
        Repaint();
    }

    private void StartPlatinumTimer() {
        blackMarketTimer.StartPlatinumTimer();
        Repaint();
    }

    private bool buyCrate(BlackMarketPack pack) {
        // Spends the pack price under the steel or platinum currency name for pack.count crates.
        // On success it records the crate count to show and opens the crates. On failure it opens
        // the bank with the price. The result tells callers whether to push the reward screen.
        var priceType = pack.priceType == Money.Type.Common ? 
                "steel" : "platinum";
        if (pack.price.SpendIt(Money.SpendType.BoxParts, priceType, pack.count)) {
                pack.showCratesCount = pack.count;
                getCrate(pack);
                return true;
        }
        
        ScreenController.instance.ShowBank(ScreenController.Transition2Bank.BlackMarketCrate, pack.price);
        return false;
    }

    private void onClickFree(FreePack packDescr, BlackMarketPack pack, Action callback ) {
        // Saved crates take priority over the free pack. Iron counts only championship crates,
        // while platinum adds championship and daily-quest crates.
        var forIron  = pack.priceType == Money.Type.Common;
        var countChampCrates = 0;
        if (forIron) {
            countChampCrates += Championship.ChampionshipResult.IronCrates;
        } else {
            countChampCrates += Championship.ChampionshipResult.PlatinumCrates;
            countChampCrates += Settings.Instance.profile.CareerData.DailyQuest.PlatinumCrates;
        }

        if (countChampCrates > 0) {
            int chmpPart = 0;
            // Caps one opening: above 10 gives 10, 6 to 10 gives 5, and up to 5 gives all. For
            // example, 13 gives 10 crates with 3 left, and 8 gives 5 with 3 left.
            if (countChampCrates > 10) {
                chmpPart = countChampCrates - 10;                
            } else if (countChampCrates > 5) {
                chmpPart = countChampCrates - 5;   
            }
            // The zero price and freePack flag hide the buy-again button on the reward screen.
            pack = new BlackMarketPack
            {
                count        = countChampCrates - chmpPart,
                priceType    = pack.priceType,
                price        = new Money(0, 0),
                showCratesCount = countChampCrates - chmpPart,
                freePack = true
            };
            getCrate(pack);
            ScreenController.instance.PushScreen<BlackMarketRewardScreen>();
            if (forIron) {
                Championship.ChampionshipResult.IronCrates = chmpPart;
            } else {
                Championship.ChampionshipResult.PlatinumCrates = chmpPart;
                Settings.Instance.profile.CareerData.DailyQuest.PlatinumCrates = 0;
            }
            Settings.Instance.SaveProfile();
            return;
        }
        // The free pack path blocks input and shows the processing indicator. The result callback
        // undoes both, logs the outcome and, on success, grants the crate, starts the timer and
        // pushes the reward screen.
        pack.showCratesCount = pack.count;
        input.inputAccept = false;
        if(packDescr.processingObject!=null)
            packDescr.processingObject.SetActive(true);
        Action<bool> result = (b) => {
            input.inputAccept = true;
            if (packDescr.processingObject != null)
                packDescr.processingObject.SetActive(false);
            GameEvents.Push(GameEvents.Event.BlackMarketVideoAds, new[] {"Rusult", b.ToString()});
            if (b) {
                getCrate(pack);
                if (callback != null) callback();
                ScreenController.instance.PushScreen<BlackMarketRewardScreen>();
            }
        };
        // The callback runs at once with success, so the free pack is granted here.
        result(true);
    }

    private void onBuyCrate(BlackMarketPack pack) {
        if(buyCrate(pack))
            ScreenController.instance.PushScreen<BlackMarketRewardScreen>();
    }

    private void ShowScreen_OnAgainBtnClick(BlackMarketPack pack) {
        // Uses the purchase path without pushing a screen, because the reward screen raising this
        // event is already shown and buyCrate repaints it.
        buyCrate(pack);
    }

    public override void OnPush() {
        base.OnPush();
        blackMarketTimer.Check();
    }

}
