/*
 * Runs a prize screen where a grid of boxes holds rewards and the player spends prize cards to
 * open them, with extra cards bought for premium currency. SetupRewards must run first: it builds
 * the grid once, assigns rewards, applies the result rewards and sets the card count. OnPush then
 * starts ShuffleBoxes, which shows and closes the boxes, moves them through ShuffleProcedural
 * passes, and reassigns shuffled rewards while marking rare ones in rareBoxLeft. OnBoxOpen and the
 * buy handlers change _prizeCardCount and call Repaint, which recounts unopened boxes and
 * refreshes labels and buttons. OnDisable destroys the grid, so the next SetupRewards rebuilds it.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class UndergroundPrizeScreen : IScreen
{
    /// <summary>
    /// Per-box animation state, indexed by creation order (vert * boxesHorz + horz), not by the
    /// cell the box currently occupies.
    /// </summary>
    private struct ShuffleAnimInfo
    {
        public int prevX;
        public int prevY;
        public int newX;
        public int newY;
        /// <summary>
        /// Values in 0..1 blend each axis between an ease-in (t*t) and a linear path, so boxes
        /// travel on curves.
        /// </summary>
        public float curvatureX;
        public float curvatureY;
        public Transform transform;
    }

	/// <summary>
	/// Repaint activates only the entry at index wins - 1.
	/// </summary>
	public List<GameObject> place = new List<GameObject>();
    public UILabel infoLabel;
    public string infoLabelFormat = "PRIZE BOXES LEFT: {0}";
    public int boxesHorz = 9;
    public int boxesVert = 3;
    /// <summary>
    /// Local-space centres of the top-left and bottom-right cells; Awake derives the cell spacing
    /// from them. With the defaults and a 9x3 grid, X step = (1213 + 1197) / 8 = 301.25 and Y step
    /// = (-190 - 412) / 2 = -301.
    /// </summary>
    public Vector3 boxesUL = new Vector3(-1197, 412, 0);
    public Vector3 boxesBR = new Vector3(1213, -190, 0);
    [Space(10)]
    public UndegroundPrizeBox boxProto;
    [Space(10)]
    public UILabel moneyLabel;
    public UIButton getButton;
    public UIButton nextButton;
    [Header("x1")]
    public UIButton buyAdditional;
    public UILabel additionalPrice;
    public UILabel additionalAmount;
    [Header("x5")]
    public UIButton buyAdditional_x5;
    public UILabel additionalPrice_x5;
    public UILabel additionalAmount_x5;
    /// <summary>
    /// Display slots for the most wanted rewards; their count caps how many rewards ShuffleBoxes
    /// marks as rare.
    /// </summary>
    public List<UndegroundPrizeBox> rareBoxLeft = new List<UndegroundPrizeBox>();
    /// <summary>
    /// Parallel by index to mostWanted; OnBoxOpen activates the entry whose reward was found.
    /// </summary>
    public List<UIWidget> rareBoxGot = new List<UIWidget>();
    
    [Space(10)]
    public float shuffleDuration = 1.0f;
    public int shuffleCount = 3;
    [Space(10)]
    public Vector2 fxInterval = new Vector2(1f, 3f);
    /// <summary>
    /// After sorting, rewards whose WantedValue is above this bound count as rare.
    /// </summary>
    public int rarePrizeBound = 2;

    public Action selectCentralBox;

    private float boxesScaleX;
    private float boxesScaleY;
    /// <summary>
    /// Boxes that hold a reward and are not yet opened; recomputed by UpdateUnopenedBoxCount before
    /// every use.
    /// </summary>
    private int _unopenedCount;
    public ObscuredInt _prizeCardCount;
    /// <summary>
    /// Number of x1 purchases so far, used to raise the x1 price; SetupRewards resets it.
    /// </summary>
    private ObscuredInt singlePacksPurchased;
    
    /// <summary>
    /// Chooses between showing getButton and nextButton in Repaint; a purchase sets it.
    /// </summary>
    private bool _showUpgradeButton;
    
    private ObscuredInt singlePrice;
    private ObscuredInt singleAmount;
    /// <summary>
    /// Added to the x1 price once per single pack already bought.
    /// </summary>
    private ObscuredInt nextPriceAdd;
    private ObscuredInt packPrice;
    private ObscuredInt packAmount;
    
    private List<Reward> resultRewards;
    /// <summary>
    /// Priority rewards that OnBoxOpen forces into the boxes the player clicks, one per card.
    /// </summary>
    private List<Reward> withPrior;
    private Reward summReward;
    
    public List<UndegroundPrizeBox> boxes = new List<UndegroundPrizeBox>();
    private List<Reward> mostWanted = new List<Reward>();

    private int wins;

    public CarInfoDesk carInfoDesk
    {
        get { return CarInfoDesk.Instance; }
    }

    public int boxesCount
    {
        get { return boxesHorz * boxesVert; }
    }

    /// <summary>
    /// Rewards of opened boxes; Repaint adds their money to the displayed total.
    /// </summary>
    private List<Reward> additionalRewards
    {
        get
        {
            var result = new List<Reward>();
            foreach (var box in boxes)
            {
                if (box.reward == null || !box.opened) continue;
                result.Add(box.reward);
            }
            return result;
        }
    }

    /// <summary>
    /// Also locks a box when no cards remain or when it holds no reward.
    /// </summary>
    void UpdateUnopenedBoxCount()
    {
        _unopenedCount = 0;
        foreach (var box in boxes)
        {
            box.locked = _prizeCardCount <= 0 || box.reward == null;
            if (box.reward != null && !box.opened) ++_unopenedCount;
        }
    }

    /// <summary>
    /// Loads the upgrade tables if needed, then reads the purchase prices and amounts.
    /// </summary>
    private void Awake()
    {
        if (!UpgradeData2.dataIsLoaded)
        {
            UpgradeData2.ReloadTables();
        }

        singlePacksPurchased = 0;
        singlePrice = UpgradeData2.rewardsData.GetValue("Additional1", "PremiumPrice");
        singleAmount = UpgradeData2.rewardsData.GetValue("Additional1", "Amount");
        
        packPrice = UpgradeData2.rewardsData.GetValue("Additional5", "PremiumPrice");
        packAmount = UpgradeData2.rewardsData.GetValue("Additional5", "Amount");
        nextPriceAdd = UpgradeData2.rewardsData.GetValue("AdditionalNext", "PremiumPrice");

        boxesScaleX = (boxesBR.x - boxesUL.x) / (boxesHorz - 1);
        boxesScaleY = (boxesBR.y - boxesUL.y) / (boxesVert - 1);
    }

    /// <summary>
    /// The x1 price grows linearly: with, say, singlePrice 10 and nextPriceAdd 5, the first pack
    /// costs 10, the second 15, the third 20.
    /// </summary>
    void BuyOne()
    {
        // The counter advances only after a successful purchase, so a refused or failed buy keeps
        // the same price.
        if (!BuyAdditional(singlePrice + singlePacksPurchased * nextPriceAdd, singleAmount)) return;
        singlePacksPurchased = (ObscuredInt) (singlePacksPurchased + 1);
        additionalPrice.text = (singlePrice + singlePacksPurchased * nextPriceAdd).ToString();
    }

    /// <summary>
    /// Fixed pack price with no escalation; singlePacksPurchased is left unchanged.
    /// </summary>
    void BuyMultipy()
    {
        BuyAdditional(packPrice, packAmount);
    }

    /// <summary>
    /// Refuses without charging when the cards already cover every unopened box, or when fewer
    /// boxes are unopened than the pack would add. For example, 5 unopened boxes, 2 cards and
    /// amount 5 pass both checks. Otherwise the premium cost is checked against the fund plus
    /// PlayerDataLabel.fakeDelta, and SpendIt runs only if that check passes; any failure opens the
    /// bank with the cost.
    /// </summary>
    bool BuyAdditional(int price, int amount)
    {
        UpdateUnopenedBoxCount();
        if (_unopenedCount <= _prizeCardCount || _unopenedCount < amount) return false;

        Money cost = new Money(0, (double) price);
        if (cost <= (Settings.Instance.fund + PlayerDataLabel.fakeDelta) && cost.SpendIt(Money.SpendType.UndegroundPrize))
        {
            _prizeCardCount += amount;
            _showUpgradeButton = true;
            Repaint();
            return true;
        }

        ScreenController.instance.ShowBank(ScreenController.Transition2Bank.AdditionalPrizeUnderground, cost);
        return false;
    }

    /// <summary>
    /// Ignored while boxes are shuffling or when no cards remain.
    /// </summary>
    private void OnBoxOpen(UndegroundPrizeBox box)
    {
        if (shuffle) return;
        if (_prizeCardCount > 0)
        {
            if (withPrior.Count > 0)
            {
                // Takes the last remaining priority reward, finds the box holding it and swaps
                // rewards with the clicked box, so the click yields that reward wherever it lies.
                var cur = withPrior[withPrior.Count - 1];
                withPrior.RemoveAt(withPrior.Count - 1);
                for (int i = 0; i < boxes.Count; ++i)
                {
                    if (boxes[i].reward != cur) continue;
                    Reward prior = box.reward;
                    box.reward = boxes[i].reward;
                    boxes[i].reward = prior;                    
                }
            }

            // Marks the first inactive rareBoxGot slot whose most wanted reward has the same
            // WantedValue and upgradeCategory.
            int wanted = box.reward.WantedValue();
            if (wanted > 0)
            {
                for (int i = 0; i < mostWanted.Count; ++i)
                {
                    if (wanted != mostWanted[i].WantedValue()) continue;
                    if (rareBoxGot[i].gameObject.activeSelf) continue;
                    if (box.reward.upgradeCategory != mostWanted[i].upgradeCategory) continue;
                    rareBoxGot[i].gameObject.SetActive(true);
                    break;
                }
            }

            // Spends one card and applies only this box's reward, offsetting PlayerDataLabel by
            // its money and premium in the same way that SetupRewards does for resultRewards.
            _prizeCardCount--;
            var rewards = new List<Reward>() { box.reward };
            Reward all = Reward.GetSumReward(rewards);
            PlayerDataLabel.AddDelta(new Money(-all.money, -all.premium));

            LevelData.ApplyRewards(rewards);
            box.OpenIt();
            Repaint();
        }
    }

    /// <summary>
    /// FxRunner keeps running while the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        Repaint();
        StartCoroutine(FxRunner());
    }

    /// <summary>
    /// Clears the grid and the animation array, so Repaint's select-button loop does nothing until
    /// SetupRewards rebuilds them.
    /// </summary>
    private void OnDisable()
    {
        foreach (var box in boxes) DestroyImmediate(box.gameObject);
        boxes.Clear();
        shuffleAnimInfo = new ShuffleAnimInfo[0];
    }

    /// <summary>
    /// Linear grid placement; with the defaults, cell (1, 2) lies at (-895.75, -190).
    /// </summary>
    private Vector3 GetBoxPosition(int x, int y)
    {
        return new Vector3(boxesUL.x + x * boxesScaleX, boxesUL.y + y * boxesScaleY, 0);
    }

    /// <summary>
    /// Builds the grid only when none exists, storing boxes and animation slots at the same index.
    /// Boxes beyond rewards.Count get a null reward and stay locked. The rewards are stored for
    /// OnPush, which starts the shuffle only once this has run.
    /// </summary>
    public void SetupRewards(List<Reward> rewards, List<Reward> resultRewards, int wins)
    {
        if (boxes.Count == 0)
        {
            shuffleAnimInfo = new ShuffleAnimInfo[boxesVert * boxesHorz];
            for (int vert = 0; vert < boxesVert; ++vert)
            {
                for (int horz = 0; horz < boxesHorz; ++horz)
                {
                    GameObject cloned = Instantiate(boxProto.gameObject);
                    cloned.transform.parent = boxProto.transform.parent;
                    cloned.transform.localPosition = GetBoxPosition(horz, vert);
                    cloned.transform.localScale = boxProto.gameObject.transform.localScale;
                    cloned.SetActive(true);
                    boxes.Add(cloned.GetComponent<UndegroundPrizeBox>());

                    shuffleAnimInfo[vert * boxesHorz + horz].prevX = horz;
                    shuffleAnimInfo[vert * boxesHorz + horz].prevY = vert;
                    shuffleAnimInfo[vert * boxesHorz + horz].transform = cloned.transform;
                }
            }
        }

        boxProto.gameObject.SetActive(false);

        EventDelegate.Add(buyAdditional.onClick, BuyOne);
        if (buyAdditional_x5) EventDelegate.Add(buyAdditional_x5.onClick, BuyMultipy);
        EventDelegate.Add(getButton.onClick, ClearFakeDelta);
        
        foreach (var box in boxes)
        {
            // Each closure gets its own local copy of the box.
            UndegroundPrizeBox bbox = box;
            box.onClick.Add(new EventDelegate(() => OnBoxOpen(bbox)));
        }

        this.resultRewards = resultRewards;
        this.summReward = Reward.GetSumReward(resultRewards);
        this.wins = wins;
        // The starting card count comes from the summed result rewards.
        _prizeCardCount = summReward.prizeCardCount;
        _showUpgradeButton = _prizeCardCount > 0;

        withPrior = new List<Reward>();
        foreach (var reward in rewards)
        {
            if (reward.priority > 0) withPrior.Add(reward);
        }
        // Sorts by descending priority, then drops the lowest priorities until there are no more
        // entries than cards, so each card can deliver at most one of them.
        withPrior.Sort(delegate(Reward r1, Reward r2) { return r2.priority - r1.priority; });
        while (withPrior.Count > _prizeCardCount) withPrior.RemoveAt(withPrior.Count - 1);
        
        // Result rewards are applied here, up front; box rewards are applied one by one as boxes
        // open.
        PlayerDataLabel.AddDelta(new Money(-summReward.money, -summReward.premium));
        LevelData.ApplyRewards(resultRewards);

        singlePacksPurchased = 0;

        // Temporary assignment in order; ShuffleBoxes replaces it with the shuffled list.
        for (int i = 0; i < boxes.Count; ++i)
        {
            boxes[i].reward = (i < rewards.Count) ? rewards[i] : null;
        }

        settuped_rewards = rewards;
    }

    public override void OnPop()
    {
        CarInfoDesk.Instance.backButtonEnable = true;
    }

    ShuffleAnimInfo[] shuffleAnimInfo;
    /// <summary>
    /// True throughout ShuffleBoxes; OnBoxOpen ignores clicks while it is set.
    /// </summary>
    public bool shuffle;
    private List<Reward> settuped_rewards;

    /// <summary>
    /// The back button stays disabled until OnPop.
    /// </summary>
    public override void OnPush()
    {
        base.OnPush();
        CarInfoDesk.Instance.backButtonEnable = false;

        if (settuped_rewards != null) StartCoroutine(ShuffleBoxes(settuped_rewards));

        if (Settings.TvVersion)
        {
            TvOSControl.Instance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds a cell permutation by rotating each column by a random 1..boxesVert-1 and then each
    /// row by a random 2..boxesHorz-2 (2..7 for 9 columns). Because the row shift is never zero,
    /// every box moves to a different column in each pass.
    /// </summary>
    IEnumerator<YieldInstruction> ShuffleProcedural()
    {
        List<Tuple<int, int>> destinationList = new List<Tuple<int, int>>();
        for (int vert = 0; vert < boxesVert; ++vert)
        {
            for (int horz = 0; horz < boxesHorz; ++horz)
            {
                destinationList.Add(new Tuple<int, int>(horz, vert));
            }
        }

        Tuple<int, int>[] column = new Tuple<int, int>[boxesVert];
        for (int horz = 0; horz < boxesHorz; ++horz)
        {
            int shift = UnityEngine.Random.Range(1, boxesVert);
            for (int vert = 0; vert < boxesVert; ++vert)
            {
                column[vert] = destinationList[vert * boxesHorz + horz];
            }
            for (int vert = 0; vert < boxesVert; ++vert)
            {
                destinationList[vert * boxesHorz + horz] = column[(vert + shift) % boxesVert];
            }
        }

        Tuple<int, int>[] row = new Tuple<int, int>[boxesHorz];
        for (int vert = 0; vert < boxesVert; ++vert)
        {
            int shift = UnityEngine.Random.Range(2, boxesHorz - 1);
            for (int horz = 0; horz < boxesHorz; ++horz)
            {
                row[horz] = destinationList[vert * boxesHorz + horz];
            }
            for (int horz = 0; horz < boxesHorz; ++horz)
            {
                destinationList[vert * boxesHorz + horz] = row[(horz + shift) % boxesHorz];
            }
        }

        for (int i = 0; i < boxesCount; ++i)
        {
            // The destination is looked up by the box's current cell, so successive passes
            // compose.
            int next = shuffleAnimInfo[i].prevY * boxesHorz + shuffleAnimInfo[i].prevX;
            shuffleAnimInfo[i].newX = destinationList[next]._1;
            shuffleAnimInfo[i].newY = destinationList[next]._2;

            shuffleAnimInfo[i].curvatureX = UnityEngine.Random.Range(0.0f, 1.0f);
            shuffleAnimInfo[i].curvatureY = UnityEngine.Random.Range(0.0f, 1.0f);
        }

        // Time advances after each frame yields, so the loop ends before t reaches 1.
        float time = 0;
        while (time < shuffleDuration)
        {
            float t = time / shuffleDuration;
            for (int i = 0; i < boxesCount; ++i)
            {
                Vector3 prev = GetBoxPosition(shuffleAnimInfo[i].prevX, shuffleAnimInfo[i].prevY);
                Vector3 next = GetBoxPosition(shuffleAnimInfo[i].newX, shuffleAnimInfo[i].newY);

                // At t = 0.5 each axis progress lies between 0.25 and 0.5, depending on the
                // curvature.
                float tanimX = Mathf.Lerp(t*t, t, shuffleAnimInfo[i].curvatureX);
                float tanimY = Mathf.Lerp(t*t, t, shuffleAnimInfo[i].curvatureY);
                shuffleAnimInfo[i].transform.localPosition = new Vector3(Mathf.Lerp(prev.x, next.x, tanimX), Mathf.Lerp(prev.y, next.y, tanimY));
            }

            yield return null;
            time += Time.deltaTime;
        }

        // Commits the new cells and snaps boxes exactly onto them, covering the fraction the loop
        // never reached.
        for (int i = 0; i < boxesCount; ++i)
        {
            shuffleAnimInfo[i].prevX = shuffleAnimInfo[i].newX;
            shuffleAnimInfo[i].prevY = shuffleAnimInfo[i].newY;
            shuffleAnimInfo[i].transform.localPosition = GetBoxPosition(shuffleAnimInfo[i].prevX, shuffleAnimInfo[i].prevY);
        }
    }

    /// <summary>
    /// Hides the rare slots and locks the buy and get buttons, then shows the boxes open for 2
    /// seconds and closes them. It runs shuffleCount passes one after another and then enables the
    /// select buttons. Off TV, the box now at cell (0, 0) gets key focus.
    /// </summary>
    IEnumerator<YieldInstruction> ShuffleBoxes(List<Reward> rewards)
    {
        shuffle = true;

        for (int i = rareBoxLeft.Count - 1; i >= 0; --i)
        {
            rareBoxLeft[i].gameObject.SetActive(false);
        }
        Repaint();

        getButton.GetComponent<AnimatorState>().locked = true;
        buyAdditional.GetComponent<AnimatorState>().locked = true;
        if (buyAdditional_x5) buyAdditional_x5.GetComponent<AnimatorState>().locked = true;

        for (int i = 0; i < boxes.Count; ++i)
        {
            boxes[i].Open();
        }
        yield return new WaitForSeconds(2);

        for (int i = 0; i < boxes.Count; ++i)
        {
            boxes[i].CloseBox();
        }
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < shuffleCount; ++i) yield return StartCoroutine(ShuffleProcedural());

        for (int i = 0; i < shuffleAnimInfo.Length; ++i)
        {
            var btnSelect = shuffleAnimInfo[i].transform.GetComponent<UndegroundPrizeBox>().buttonSelect;
            btnSelect.SetActive(true);
            if (!Settings.TvVersion)
            {
                var nav = btnSelect.GetComponent<UIKeyNavigation>();
                if (shuffleAnimInfo[i].prevX == 0 && shuffleAnimInfo[i].prevY == 0)
                {
                    UIKeyNavigation.SelectKeyNavigation(nav);
                }
            }
        }


        // Box rewards come from the Shuffle result; the sort only orders rewards for picking
        // mostWanted.
        List<Reward> shuffled = rewards.Shuffle();
        rewards.Sort(delegate(Reward r1, Reward r2) { return r2.WantedValue() - r1.WantedValue(); });
        int notRrareIndex = rewards.FindIndex(r => r.WantedValue() <= rarePrizeBound);
        // Takes the leading rewards above rarePrizeBound, capped by the slot count. With wanted
        // values 5, 4, 2, 1, bound 2 and 3 slots, the first non-rare index is 2, so mostWanted
        // holds the first two.
        mostWanted = rewards.GetRange(0, Math.Min(notRrareIndex >= 0 ? notRrareIndex : rewards.Count, rareBoxLeft.Count));        
        
        // Each rare slot shows its reward already opened.
        for (int i = mostWanted.Count - 1; i >= 0; --i)
        {
            rareBoxLeft[i].reward = mostWanted[i];
            rareBoxLeft[i].opened = true;
            rareBoxLeft[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < boxes.Count; ++i)
        {
            boxes[i].reward = (i < shuffled.Count) ? shuffled[i] : null;
        }

        shuffle = false;
        Repaint();

        if (selectCentralBox != null) selectCentralBox();
    }

    /// <summary>
    /// Does nothing before SetupRewards has set resultRewards.
    /// </summary>
    private void Repaint()
    {
        if (resultRewards == null) return;
        for (int i = 0; i < place.Count; i++)
            place[i].SetActive((i + 1) == wins);
        UpdateUnopenedBoxCount();
        buyAdditional.GetComponent<Animator>().SetBool("locked", _unopenedCount <= _prizeCardCount);
        if (_unopenedCount > 0)
        {
            additionalAmount.text = "+" + singleAmount.ToString();
            additionalPrice.text = (singlePrice + singlePacksPurchased * nextPriceAdd).ToString();
            if (additionalAmount_x5) additionalAmount_x5.text = "+" + packAmount.ToString();
            if (additionalPrice_x5) additionalPrice_x5.text = packPrice.ToString();
        }

        infoLabel.text = string.Format(infoLabelFormat, _prizeCardCount);
        // Total money shown is the result rewards plus every opened box, with "$" removed from the
        // formatted text.
        ObscuredFloat xcash = summReward.money;
        ObscuredFloat winCash = Reward.GetSumReward(additionalRewards).money;
        moneyLabel.text = new Money(xcash + winCash, 0).ToString(" ", true).Replace("$", string.Empty);
        // The get button ends up enabled only when it is shown and no cards remain.
        if (!_showUpgradeButton || ((int) _prizeCardCount * _unopenedCount > 0))
        {
            ScreenInputSupport.SetInput(getButton, false);
            getButton.isEnabled = false;
        }
        else
        {
            getButton.isEnabled = _prizeCardCount == 0;
            ScreenInputSupport.SetInput(getButton, (_prizeCardCount == 0));
        }

        if (!_showUpgradeButton)
        {
            nextButton.gameObject.SetActive(true);
            getButton.gameObject.SetActive(false);
        }
        else
        {
            nextButton.gameObject.SetActive(false);
            getButton.gameObject.SetActive(true);
            getButton.GetComponent<AnimatorState>().locked = _prizeCardCount > 0;
        }
        
        // The x1 button is disabled once cards cover the unopened boxes. The x5 button is disabled
        // with 5 fewer boxes left: for example, 8 unopened and 3 cards disables x5 (8 <= 8) but
        // not x1.
        if (_unopenedCount <= _prizeCardCount)
        {
            buyAdditional.isEnabled = false;
            buyAdditional.GetComponent<AnimatorState>().locked = true;
        }

        if (buyAdditional_x5 && _unopenedCount <= _prizeCardCount + 5)
        {
            buyAdditional_x5.isEnabled = false;
            buyAdditional_x5.GetComponent<AnimatorState>().locked = true;
        }

        // Key navigation on the select buttons stays active only while cards remain.
        for (int i = 0; i < shuffleAnimInfo.Length; ++i)
        {
            var btnSelect = shuffleAnimInfo[i].transform.GetComponent<UndegroundPrizeBox>().buttonSelect;
            if (!Settings.TvVersion)
            {
                var nav = btnSelect.GetComponent<UIKeyNavigation>();
                nav.enabled = _prizeCardCount > 0;
            }
        }
    }

    private void ClearFakeDelta()
    {
        PlayerDataLabel.fakeDelta = new Money();
    }

    /// <summary>
    /// After a random wait, starts at a random box and scans circularly for the first unopened one,
    /// playing its fx trigger; nothing plays when no cards are left.
    /// </summary>
    private IEnumerator<YieldInstruction> FxRunner()
    {
        while (this.enabled)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(fxInterval.x, fxInterval.y));
            if (_prizeCardCount > 0)
            {
                int offset = UnityEngine.Random.Range(0, boxes.Count);
                for (int i = 0; i < boxes.Count; ++i)
                {
                    int cur = (offset + i) % boxes.Count;
                    if (boxes[cur].opened) continue;
                    boxes[cur].animator.SetTrigger("fx");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Acts only while the object is active in the hierarchy, deactivating every box and clearing
    /// the fake delta.
    /// </summary>
    public override void OnDeactivate()
    {
        if (gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            for (int i = 0; i < boxes.Count; ++i) boxes[i].Deactivate();
            ClearFakeDelta();
        }
    }
}
