/*
 * Shows the rewards of an opened crate or a finished daily quest as prize boxes that open one
 * after another. Callers set rewards, pack and screenType and then call Repaint. Repaint picks the
 * box layout that fits the reward count, resets its boxes, switches the label groups and restarts
 * the Show coroutine. Show blocks input, opens the boxes and waits on a blueprint popup for each
 * blueprint reward. It then restores input unless forTutor is set, clears isPlaying and raises
 * OnFinishAnim. The Again button raises OnAgainBtnClick with a copy of the pack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackMarketRewardScreen : IScreen {

    [NonSerialized] public BlackMarketPack pack;
    [NonSerialized] public List<Reward> rewards = new List<Reward>();

    public ScreenType screenType;

    public List<RewardList> rewardList = new List<RewardList>();
                             
    [Header("Groups")]
    public List<UIWidget> groupBlackMarket;
    public List<UIWidget> groupQuestReward;
    public GameObject     groupBuyAgain;
    [Header("Labels")]
    public UILabel        moneyTxt;
    public UILabel        moneyTxtGold;
    public UILabel        countAgainTxt;
    public UILabel        countBoxTxt;
    public UILabel        questDescription;
    public UILabel        questProgress;
    [Header("Buttons")]
    public UIButton btnAgain;
    public UIButton btnComplete;
    public bool forTutor = false;

    private float animTime = 0.5f;

    public event Action<BlackMarketPack> OnAgainBtnClick;
    public event Action OnFinishAnim;

    /// <summary>
    /// Returns the first layout whose box count equals the reward count, e.g. 3 rewards with
    /// layouts of 1, 3 and 10 boxes use the 3-box list. With no exact match it falls back to the
    /// first layout, which then needs at least as many boxes as rewards for the indexing in Repaint
    /// and the show coroutines. rewardList must not be empty.
    /// </summary>
    private List<UndegroundPrizeBox> boxList {
        get {
            for (int i = 0; i < rewardList.Count; i++) {
                if (rewardList[i].boxList.Count == rewards.Count) {
                    return rewardList[i].boxList;
                }
            }

            return rewardList[0].boxList;
        }
    }

    private CarInfoDesk carInfodesk { get { return CarInfoDesk.Instance; } }
    public bool         isPlaying {get;private set;}

    private void Awake() {
        btnComplete.AddOnClick(new EventDelegate(() => onCompleteClick()));
    }

    /// <summary>
    /// Returns to the map if it is on the screen stack, otherwise to the garage, and pushes the
    /// upgrade screen on top in both cases.
    /// </summary>
    private void onCompleteClick() {
        var s = ScreenController.instance;
        if (s.ScreenInStack<MapScreen>()) {
            s.PopScreenTo<MapScreen>();
        } else {
            s.PopScreenTo<GarageMenu>();
        }
        s.PushScreen<UpgradeScreen>();
    }

    private void Start() {
        btnAgain.AddOnClick(new EventDelegate(onAgainBtnClick));
    }

    /// <summary>
    /// Resets the boxes of every layout, not only the current one, and is skipped when the object
    /// is inactive itself or through a parent.
    /// </summary>
    private void OnDisable() {
        if (gameObject.activeSelf && gameObject.activeInHierarchy) {
            foreach (var r in rewardList) {
                foreach (var b in r.boxList) {
                    b.Deactivate();
                }
            }
        }
    }

    private IEnumerator Show() {
        // An empty list stops here before input is touched, so isPlaying stays false and
        // OnFinishAnim is not raised.
        if (rewards.Count == 0) {
            Debug.LogError("rewards list is empty!");
            yield break;
        }

        isPlaying = true;
        
        // Input stays blocked for the whole animation, including while popups are open.
        ScreenInputSupport.SetInput(this, false);
        yield return null;

        // Quest rewards have no pack, so the crate counters keep their previous text.
        if (pack != null) {
            countAgainTxt.text = $"x{pack.showCratesCount}";
            countBoxTxt.text   = $"x{pack.count}";
        }
        yield return new WaitForSeconds(0.1f);

        // A single reward gets one popup that is told directly whether it completed its car. With
        // several rewards, each blueprint first gets a plain popup inside the card coroutine.
        // Afterwards only the first box whose car is now complete gets a second popup in
        // all-collected mode.
        if (rewards.Count == 1) {
            boxList[0].reward = rewards[0];
            boxList[0].Open();
            yield return StartCoroutine(ShowBlueprintPopUp(boxList[0].reward,
                                                           IsCollectedAllBlueprints(boxList[0].reward)));
        } else {
            // Above five rewards the boxes open as two rows instead of one at a time.
            if (rewards.Count > 5) {
                yield return StartCoroutine(showManyCards());
            } else {
                yield return StartCoroutine(showCards());
            }

            var collectedReward = boxList.Find(b => IsCollectedAllBlueprints(b.reward));

            if (collectedReward != null) {
                yield return new WaitForSeconds(animTime);
                yield return StartCoroutine(ShowBlueprintPopUp(collectedReward.reward, true));
            }
        }
        
        yield return null;
        // Tutorial flows keep input blocked after the animation ends.
        if (!forTutor) {
            ScreenInputSupport.SetInput(this);
        }
        isPlaying = false;
        OnFinishAnim?.Invoke();
    }

    public override void OnLoseFocus() {
        base.OnLoseFocus();
        // The back button is re-enabled only when a CarInfoDesk instance exists.
        if (carInfodesk) {
            carInfodesk.backButton.isEnabled = true;
        }
    }

    /// <summary>
    /// Opens boxes in reward order, waits for any blueprint popup to close, then pauses animTime
    /// (0.5 s) before the next box.
    /// </summary>
    private IEnumerator showCards() {
        for (int i = 0; i < rewards.Count; i++) {
            boxList[i].reward = rewards[i];
            boxList[i].Open();

            yield return StartCoroutine(ShowBlueprintPopUp(boxList[i].reward, false));
            yield return new WaitForSeconds(animTime);
        }
    }

    private IEnumerator showManyCards() {
        // The top row gets the larger half: 7 rewards give 4. Step i opens box i and then box i+4,
        // so steps 0 to 2 open pairs. At step 3 the index 7 is out of range and only box 3 opens.
        var delimeter = (rewards.Count + 1) / 2;

        for (int i = 0; i < delimeter; i++) {
            boxList[i].reward = rewards[i];
            boxList[i].Open();

            // The top box's popup must close before its partner in the second row opens, and that
            // partner's popup follows after the pause.
            yield return StartCoroutine(ShowBlueprintPopUp(boxList[i].reward, false));

            var nextRowIndex = i + delimeter;

            if (nextRowIndex < rewards.Count) {
                boxList[nextRowIndex].reward = rewards[nextRowIndex];
                boxList[nextRowIndex].Open();
            }

            yield return new WaitForSeconds(animTime);
            if (nextRowIndex < rewards.Count) {
                yield return StartCoroutine(ShowBlueprintPopUp(boxList[nextRowIndex].reward, false));
            }
        }
    }

    private IEnumerator ShowBlueprintPopUp(Reward reward, bool allCollected) {
        // Only blueprint rewards that name a car show a popup, and other rewards return at once.
        // The loop polls the popup's isShowed each frame until Hide clears it.
        if (reward.type == Reward.Type.Blueprint && !string.IsNullOrEmpty(reward.carName)) {
            var blackmarketWinPopUp = ScreenController.instance.PushPopup<BlackMarketWinPopUp>();
            blackmarketWinPopUp.Show(reward, allCollected);

            while (blackmarketWinPopUp.isShowed) {
                yield return null;
            }

            // Input is blocked again after the popup closes, so the screen stays locked until Show
            // restores it.
            ScreenInputSupport.SetInput(this, false);
        }
    }
    
    /// <summary>
    /// True only for a blueprint whose car has all parts collected according to CarBlueprints.
    /// </summary>
    private bool IsCollectedAllBlueprints(Reward reward) =>
        reward.type == Reward.Type.Blueprint && CarBlueprints.IsAllPartsCollected(reward.carName);

    /// <summary>
    /// Does nothing for quest rewards, which have no pack. The copy gets showCratesCount as its
    /// count, so a repeat purchase asks for as many crates as were just shown.
    /// </summary>
    private void onAgainBtnClick() {
        if(pack == null) return;
        var n = BlackMarketPack.Copy(pack);
        n.count = pack.showCratesCount;
        OnAgainBtnClick?.Invoke(n);
    }

    /// <summary>
    /// Boxes are reset and rewards assigned before the empty check. An empty list therefore still
    /// resets the layout, but no animation starts and no labels change.
    /// </summary>
    public void Repaint() {
        foreach (var b in boxList) {
            b.CloseBluePrint();
        }
        foreach (var r in rewardList) {
            // Only the root of the layout chosen by boxList is left visible.
            r.root.SetActive(r.boxList == boxList);
        }
        for (int i = 0; i < rewards.Count; i++) {
            boxList[i].reward = rewards[i];

            if (boxList[i].opened) {
                boxList[i].CloseBox();
            }
        }

        if (rewards.Count == 0) {
            Debug.LogError("rewards.Count is 0!!!");
            return;
        }

        groupBlackMarket.ForEach(a => a.gameObject.SetActive(screenType  ==  ScreenType.BlackMarketReward));
        groupQuestReward.ForEach(a => a.gameObject.SetActive(screenType  ==  ScreenType.QuestReward));

        // Cancels a Show that is still running, so two animations never drive the same boxes.
        StopAllCoroutines();
        StartCoroutine(Show());

        if (pack != null) {
            // Lets the market screen know which tab matches this pack: Common money maps to Iron
            // and any other price type to Platinum.
            BlackMarketScreen.selectPackOnStart =
                    pack.priceType == Money.Type.Common ? BlackMarketScreen.PackType.Iron : BlackMarketScreen.PackType.Platinum;
            moneyTxt.gameObject.SetActive(pack.priceType == Money.Type.Common);

            // Free packs hide the buy-again group. Paid packs show the price on the steel label
            // for Common money and on the gold label for Premium money.
            if (pack.freePack) {
                groupBuyAgain.SetActiveSafe(false);
            } else {
                groupBuyAgain.SetActiveSafe(true);

                if (pack.priceType == Money.Type.Common) {
                    moneyTxt.text = pack.price.ToString(" ", false);
                }

                moneyTxtGold.gameObject.SetActive(pack.priceType == Money.Type.Premium);

                if (pack.priceType == Money.Type.Premium) {
                    moneyTxtGold.text = pack.price.ToString(isPr: true);
                }
            }
        }
    }

    private void OnValidate() {
        moneyTxt.MustBeNotNull("moneyTxt is null!");
        btnAgain.MustBeNotNull("btnAgain is null!");
        btnComplete.MustBeNotNull("btnComplete is null!");
        countAgainTxt.MustBeNotNull("countAgainTxt is null!");
        countBoxTxt.MustBeNotNull("countBoxTxt is null!");
    }

    /// <summary>
    /// The tutorial flag is cleared on pop so the next showing restores input normally.
    /// </summary>
    public override void OnPop() {
        base.OnPop();
        forTutor = false;
    }

    public void SetQuestReward(DailyQuest quest) {
        questDescription.text = quest.questDescription;
        questProgress.text = $"{quest.GetNumberEvents()}/{quest.count}";
        screenType    = ScreenType.QuestReward;
        // Only upgrade-card rewards are shown. With pack null, Repaint skips the price and counter
        // section.
        rewards          = quest.rewards.FindAll(a => a.IsUpgradeCard);
        pack             = null;
        Repaint();
    }

    /// <summary>
    /// Editor context-menu helper that fills empty box lists from the UndegroundPrizeBox children
    /// of each layout root.
    /// </summary>
    [ContextMenu("Execute")]
    private void Execute() {
        foreach (RewardList l in rewardList) {
            if (l.boxList == null || l.boxList.Count == 0) {
                l.boxList = new List<UndegroundPrizeBox>(l.root.GetComponentsInChildren<UndegroundPrizeBox>());
            }
        }
    }

    [Serializable]
    public class RewardList {
        public GameObject                     root;
        public List<UndegroundPrizeBox> boxList;
    }

    public enum ScreenType {
        BlackMarketReward = 0,
        QuestReward       = 1
    }

}
