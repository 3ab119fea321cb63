/*
 * Runs the screen shown after a race. It fills the driver records, the money reward rows and the
 * upgrade-card slots, and adds the panels for each mode: custom two-car races, the online ladder,
 * tournament restarts, daily-race restarts and championship or league victory points. Preload runs
 * Populate(true) as a warm-up pass. That pass lays out a winning result with zeroed money, turns
 * off colour animations and freezes the UI rects. Activate waits one frame and then runs
 * ActivateAsync, which calls Populate(false) with the real results, undoes the warm-up state,
 * plays the show animation and turns input on. Navigation buttons go through RateUs, which can
 * show the rating popup once per instance before the chosen action runs.
 */
using com.cyrevex.dragracing;
using dependency;
using GooglePlayGames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using Object = UnityEngine.Object;

/// <summary>
/// Populate(true), reached from Preload, stores the frozen rects and disabled colour animations in
/// fields. The next Populate(false) restores them and clears those fields.
/// </summary>
public class ResultScreen : IScreen
{
    /// <summary>
    /// One row of the money breakdown. Its index in moneyRewards sets its meaning in Populate: 0
    /// race reward, 1 launch, 2 shift, 3 near miss, 4 jump. Rows 4 and 5 are hidden in drag races.
    /// </summary>
    [Serializable]
    public class MoneyReward
    {
        public GameObject root;
        public UILabel rewardName;
        public UILabel rewardValue;
    }

    /// <summary>
    /// One upgrade-card reward slot. It is shown only after a won race, and only while its index is
    /// below the number of card rewards in the level data.
    /// </summary>
    [Serializable]
    public class PartData
    {
        public GameObject root;
        public UILabel patrLabel;
        public UISprite partIcon;
        public UISprite partGrade;
        public UISprite partBkg;
    }

    private Race _race;
    private RaceStats _raceStats;
    private CarDragRace _playerCar;
    private IRaceRewardsController _raceRewardsController;

    /// <summary>
    /// Reads the race singletons and the car registered under "player". Start calls this, and so
    /// does each Populate, so the fields are set whichever of the two runs first.
    /// </summary>
    private void ResolveDependencies()
    {
        _race = Race.Instance;
        _raceStats = RaceStats.Instance;
        _playerCar = CarDragRace.holder.Resolve("player");
        _raceRewardsController = DependencyInjectionExt.ResolveType<IRaceRewardsController>(this, string.Empty, false);
    }

    [Header("Base")]
    [SerializeField]
    private float _activateDelay = 3.0f;
    /// <summary>
    /// ActivateAsync uses this delay once and then resets it to 0. A false start shortens it to 0.5
    /// seconds first.
    /// </summary>
    private float animDelay;
    [SerializeField]
    private float _musicResoreTimeout = 10;
    [SerializeField]
    private UpgradePartPaintData _upgradePaintData;
    [SerializeField]
    private UILabel _topTitle;
    [SerializeField]
    private TextTweener _totalRewardTextTweener;
    [SerializeField]
    private TextTweener _totalReward2TextTweener;
    [SerializeField]
    private List<AudioClip> _onWin;
    [SerializeField]
    private List<AudioClip> _onLose;
    [SerializeField]
    private MusicController _musicToResore;

    public List<MoneyReward> moneyRewards = new List<MoneyReward>();
    public List<PartData> parts = new List<PartData>();
    public List<ResultScreenPlayerRecord> playerRecords = new List<ResultScreenPlayerRecord>();
    /// <summary>
    /// Frame colours for the upgrade button, indexed by the highest available upgrade grade minus
    /// one and clamped to the list.
    /// </summary>
    public List<Color> upgradeFxColors = new List<Color>();

    public Animator titleAnimator;
    [SerializeField]
    public UIButton buttonNext;
    [SerializeField]
    public UIButton buttonUpgrade;
    public UISprite buttonUpgradeFrame;
    public UIButton restartButton;
    public Animator adsPrizeMoneyFxAnimator;
    public UIButton raceAgain;
    public Animator playerRecordsAnimator;
    public DriverNames driverNames;
    public UIWidget shield;
    public Programator startAnim;
    /// <summary>
    /// When true and the race is lost, the records animator is asked for at most one row: the first
    /// driver record.
    /// </summary>
    public bool onlyPlayerOnFail;
    
    public event Action OnActivated;

    /// <summary>
    /// Colour animations found and disabled during warm-up. The real populate turns them back on
    /// and clears the array.
    /// </summary>
    AnimatedColor[] _animatedColors;
    /// <summary>
    /// Rects frozen during warm-up. They are unfrozen and released on the first non-warm-up
    /// populate.
    /// </summary>
    UIRect[] _freezedRects;

    /// <summary>
    /// Built lazily by storyNames and never rebuilt, so it reflects the level data at first access.
    /// </summary>
    private Dictionary<string, string> _storyNames;

    /// <summary>
    /// Set only after the show animation ends. WaitAndActivate skips the activation sequence once
    /// it is true, and Restart ignores clicks until it is.
    /// </summary>
    public bool activated { get; private set; }

    /// <summary>
    /// Makes RateUs offer the popup only on the first navigation click. Later clicks run their
    /// action directly.
    /// </summary>
    bool rateUsChecked;

    /// <summary>
    /// ActivateAsync sets this to true after a win when the upgrade-button tip has been shown, and
    /// to false otherwise. OnPlaytemAdsLoaded clears it.
    /// </summary>
    private bool _waitPlayItemLoded;
    private bool _isPlayItemAdsLoadedSuccess;

    /// <summary>
    /// Win state used across the screen. During warm-up it is forced to true, so the win-only
    /// elements get laid out.
    /// </summary>
    public bool raceResult { get; private set; }
    public bool timeIsUp { get; private set; }

    public override bool Optimize
    {
        get
        {
            return true;
        }
    }

    

    public bool isLaunch
    {
        get
        {
            // True when the level starts with a launch rather than another start type. It is
            // passed to every record set up in Populate.
            return Settings.Instance.levelData.startType == LevelData.StartType.Launch;
        }
    }

    public bool enableUpgradeButton
    {
        get
        {
            // Reads false when no upgrade button is assigned. The setter also updates
            // ScreenController input, so the button's input state matches its enabled state.
            return buttonUpgrade ? buttonUpgrade.isEnabled : false;
        }
        set
        {
            if (buttonUpgrade)
            {
                buttonUpgrade.isEnabled = value;
                ScreenController.ScreenInput.SetButtonInput(buttonUpgrade, value);
            }
        }
    }

    CarInfoDesk carInfoDesk
    {
        get
        {
            return CarInfoDesk.Instance;
        }
    }

    TvOSControl tvOsControl
    {
        get
        {
            return TvOSControl.Instance;
        }
    }

    /// <summary>
    /// Maps each opponent's driver name to its story name from the current level data.
    /// Dictionary.Add throws if two opponents share a name.
    /// </summary>
    Dictionary<string, string> storyNames
    {
        get
        {
            if (_storyNames == null)
            {
                LevelData levelData = Settings.Instance.levelData;
                _storyNames = new Dictionary<string, string>();
                foreach (LevelData.OpponentCar driverName in levelData.opponentData)
                {
                    _storyNames.Add(driverName.name, driverName.storyName);
                }
            }

            return _storyNames;
        }
    }

    void Start()
    {
        ResolveDependencies();

        // All reward-part slots start hidden. Populate shows only the slots that have a card
        // reward.
        foreach (var p in parts)
            p.root.SetActive(false);

        // Each navigation button is wired once here. Populate_Ladder later replaces the Next
        // handlers for online ladder races.
        if (buttonNext)
            buttonNext.onClick.Add(new EventDelegate(() =>
                {
                    // In leagues mode during a tournament, the league prompt runs first and leads
                    // into the rate-us check and the garage load.
                    if (LeaguesManager.featureEnabled && Tournament.current)
                    {
                        LeaguesManager.instance.CheckAndAskUserAboutNextLeague(() => RateUs(LoadGarage));
                    }
                    else
                    {
                        RateUs(LoadGarage);
                    }
                })
            );
        if (buttonUpgrade)
            buttonUpgrade.onClick.Add(new EventDelegate(() => RateUs(LoadUpgradeScreen)));
        // The plain restart skips the rate-us check. The race-again button goes through it and
        // restarts with newRaceStuffing set to true.
        if (restartButton)
            restartButton.onClick.Add(new EventDelegate(() => Restart(false)));
        if (raceAgain)
            raceAgain.onClick.Add(new EventDelegate(() => RateUs(() => Restart(true))));

        // Resets animDelay from the configured value. ActivateAsync may then shorten it or zero
        // it.
        animDelay = _activateDelay;

        // Input stays off until WaitAndActivate finishes. EnableButtons applies the change two
        // frames later.
        EnableButtons(false);
    }

    /// <summary>
    /// Plays a random win or lose clip through a new AudioSource added to this object, if clips
    /// exist and sound is enabled. Random.Range with ints excludes the upper bound, so every index
    /// from 0 to Count-1 can be picked. It then starts the music-restore countdown.
    /// </summary>
    void PlaySound(bool raceResult)
    {
        List<AudioClip> clips = raceResult ? _onWin : _onLose;
        if (clips != null && clips.Count > 0 && Settings.Instance.soundEnabled)
        {
            AudioClip clip = clips[UnityEngine.Random.Range(0, clips.Count)];
            AudioSource audio = gameObject.AddComponent<AudioSource>();
            audio.clip = clip;
            audio.volume = 1f;
            audio.pitch = 1f;
            audio.Play();
        }

        if (_musicToResore)
        {
            // The countdown object is kept in a field so that OnDisable can zero it. The coroutine
            // runs on MusicPlayer, so it keeps counting after this screen is disabled.
            restoreTimeout = new RestoreTimeout()
                {
                    timeout = _musicResoreTimeout
                };

            MusicPlayer.Instance.StartCoroutine(Restore(restoreTimeout, _musicToResore));
        }
    }

    RestoreTimeout restoreTimeout;

    class RestoreTimeout
    {
        internal float timeout;
    }

    /// <summary>
    /// Counts the shared timeout down by frame time and pushes the music once it reaches
    /// Mathf.Epsilon or less. Setting timeout to 0 from outside makes the push happen on the next
    /// step.
    /// </summary>
    static IEnumerator Restore(RestoreTimeout timeout, MusicController music)
    {
        while (timeout.timeout > Mathf.Epsilon)
        {
            timeout.timeout -= Time.deltaTime;
            yield return null;
        }
        MusicPlayer.Push(music);
    }

    /// <summary>
    /// Builds the top title as the upper-cased localised chapter name followed by the distance. For
    /// example, chapter "Chapter 2" in a half-mile drag gives "CHAPTER 2 " plus the localised "1/2
    /// mile". Other race types use the upper-cased localised raceTitle instead.
    /// </summary>
    void SetRaceDistance()
    {
        if (!_topTitle)
            return;

        LevelData levelData = Settings.Instance.levelData;
        
        // With no level sequence, the chapter part is the localised empty string.
        string chapter = LocaleContainer.Process(levelData.levelsSequence != null ? levelData.levelsSequence.chapterName : string.Empty);
        string distance = string.Empty;
        if (levelData.raceType == LevelData.RaceType.Drag)
        {
            // A drag distance outside these three cases leaves the distance empty before
            // localisation.
            switch (levelData.dragDistance)
            {
                case LevelData.DragDistance.mile_1:
                    distance = "1 mile";
                    break;
                case LevelData.DragDistance.mile_1_2:
                    distance = "1/2 mile";
                    break;
                case LevelData.DragDistance.mile_1_4:
                    distance = "1/4 mile";
                    break;
            }
            distance = LocaleContainer.Process(distance);
        }
        else
        {
            distance = LocaleContainer.Process(levelData.raceTitle).ToUpper();
        }

        _topTitle.text = string.Format("{0} {1}", chapter.ToUpper(), distance);
    }
    ResultScreenModificator modificator;
    /// <summary>
    /// Fills the whole screen. warmUP=true builds a winning layout with zero money and freezes the
    /// UI. warmUP=false shows the real results and runs the per-mode populators. When not warming
    /// up, the player must be among the driver stats, because playerStats.success is read.
    /// </summary>
    void Populate(bool warmUP)
    {
        ResolveDependencies();

        // The resolved modificator decides how many record rows the animator shows. Populate_Boss
        // and Populate_Boss2 also use it.
        modificator = DependencyInjectionExt.ResolveType<ResultScreenModificator>(this, string.Empty, true);
        // The upgrade button is enabled only after its tip has been shown and only outside
        // tournaments. Daily races and custom races turn it off again.
        enableUpgradeButton = Career.TipWasShowed(MenuTips.TipType.ResultScreenUpgradeButton) && !Tournament.current;

        if (Settings.Instance.levelData.levelsSequence != null
            && Settings.Instance.levelData.levelsSequence.mode == LevelsSequence.RaceEventMode.DailyRaces)
        {
            buttonUpgradeFrame.gameObject.SetActive(false);
            enableUpgradeButton = false;
        }
        

        // Warm-up disables every child colour animation. The non-warm-up branch below re-enables
        // that same set once.
        if (warmUP)
        {
            _animatedColors = gameObject.GetComponentsInChildren<AnimatedColor>();
            for (int i = 0; i < _animatedColors.Length; ++i)
                _animatedColors[i].enabled = false;
        }
        else
        {
            if (_animatedColors != null)
            {
                for (int i = 0; i < _animatedColors.Length; ++i)
                    _animatedColors[i].enabled = true;
                _animatedColors = null;
            }
        }

        if (!warmUP && _freezedRects != null)
        {
            for (int i = 0; i < _freezedRects.Length; ++i)
                _freezedRects[i].UnFreeze();
            _freezedRects = null;
        }

        // Fill race stats.
        List<RaceStats.DriverStats> drivers = _raceStats.GetDriversStats();
        WinConditionalController winCondition = _race.GetComponent<WinConditionalController>();
        // During warm-up the win conditions are not checked at all, because the OR short-circuits.
        raceResult = warmUP || winCondition.CheckWinConditionals();

        LevelData levelData = Settings.Instance.levelData;

        SetRaceDistance();

        RaceStats.DriverStats playerStats = null;
        // Records past the number of drivers are left as they were. Drivers are matched to rows by
        // index in GetDriversStats order.
        for (int i = 0; i < playerRecords.Count; ++i)
        {
            if (i < drivers.Count)
            {
                RaceStats.DriverStats driverStats = drivers[i];
                RaceStats.CarStats carStats = _raceStats.GetCarStats(driverStats.driverName);

                // A driver found in the opponent list gets its story name. Anyone else gets the
                // player name or nick. A story name of "random", in any case, is replaced with a
                // random driver name.
                string driverName = storyNames.ContainsKey(driverStats.driverName) ? storyNames[driverStats.driverName] : driverNames.PlayerNameOrNick;
                if (driverName.ToLower() == "random")
                    driverName = driverNames.GetRandomName();

                if (driverStats.isPlayer)
                    playerStats = driverStats;


                playerRecords[i].Setup(
                    modificator,
                    driverStats,
                    carStats,
                    carStats.raiting, 
                    isLaunch,
                    raceResult,
                    driverName);
            }
        }

        // Tells the animator how many rows to show. For example, with onlyPlayerOnFail set, a lost
        // race and four drivers, RecordsNum gets 1. After a win it gets 4.
        if (!warmUP)
            playerRecordsAnimator.SetInteger("playersNum", 
                                             modificator.RecordsNum(onlyPlayerOnFail && !raceResult ? Math.Min(drivers.Count, 1) : drivers.Count));

        bool isDrag = levelData.raceType == LevelData.RaceType.Drag;

        // Every row's value first reads "0". Real amounts are written only outside warm-up and
        // only when the player finished successfully.
        for (int i = 0; i < moneyRewards.Count; ++i)
        {
            MoneyReward reward = moneyRewards[i];
            if (reward == null)
                continue;

            UILabel rewardValueLabel = reward.rewardValue;
            if (rewardValueLabel)
                rewardValueLabel.text = string.Format("{0:F0}", 0);

            // Rows 4 and 5 are hidden in drag races before the early continue, so they stay hidden
            // even when no money is filled in.
            if (i == 4 || i == 5)
            {
                if (Settings.Instance.levelData.raceType == LevelData.RaceType.Drag)
                {
                    reward.root.SetActive(false);
                }
            }
            if (warmUP || !playerStats.success)
                continue;

            // Row 5 has no case, so it keeps "0". Row 3's visibility is set here only, so a failed
            // or warm-up run leaves it in its previous state.
            switch (i)
            {
                case 0:
                    rewardValueLabel.text = string.Format("{0:F0}",
                                                          Money.ToStringCommon(_raceRewardsController.GetRaceRewardMoney()));
                    break;
                case 1:
                    // Good and perfect launch bonuses share one row, and the shift row below
                    // combines good and perfect shifts the same way.
                    float launchReward = _raceRewardsController.GetRewardMoney(RaceReward.GoodLaunch) +
                        _raceRewardsController.GetRewardMoney(RaceReward.PerfectLaunch);
                    rewardValueLabel.text = string.Format("{0:F0}", Money.ToStringCommon(launchReward));
                    break;
                case 2:
                    float shiftReward = _raceRewardsController.GetRewardMoney(RaceReward.GoodShift) +
                        _raceRewardsController.GetRewardMoney(RaceReward.PerfectShift);
                    rewardValueLabel.text = string.Format("{0:F0}", Money.ToStringCommon(shiftReward));
                    break;
                case 3:
                    rewardValueLabel.text = string.Format("{0:F0}",
                                      Money.ToStringCommon(_raceRewardsController.GetRewardMoney(RaceReward.NearMiss)));
                    reward.root.SetActive(!isDrag);
                    break;
                case 4:
                    rewardValueLabel.text = string.Format("{0:F0}",
                                      Money.ToStringCommon(_raceRewardsController.GetRewardMoney(RaceReward.Jump)));
                    break;
            }
        }

        // The total is rounded to the nearest int for the tweeners. For example, 1234.6 shows as
        // 1235. It is 0 in warm-up or after a failed finish.
        var reward2 = warmUP || !playerStats.success ? 0f : _raceRewardsController.GetTotalRewardMoney();
        if (_totalRewardTextTweener)
        {
            _totalRewardTextTweener.gameObject.SetActive(true);
            _totalRewardTextTweener.value = Mathf.RoundToInt(reward2);
        }
        if (_totalReward2TextTweener)
        {
            _totalReward2TextTweener.gameObject.SetActive(false);
            _totalReward2TextTweener.value = Mathf.RoundToInt(reward2);
        }

        if (raceResult)
        {
            // When the won level grants upgrade cards, the second total tweener replaces the
            // first, and each card fills the part slot with the same index.
            List<Reward> carRewards = levelData.GetUpgardeCardRewards();
            if (carRewards != null && carRewards.Count > 0)
            {
                if (_totalRewardTextTweener)
                {
                    _totalRewardTextTweener.gameObject.SetActive(false);
                }
                if (_totalReward2TextTweener)
                {
                    _totalReward2TextTweener.gameObject.SetActive(true);
                }
                for (int i = 0; i < parts.Count; ++i)
                {
                    bool rewarded = i < carRewards.Count;
                    parts[i].root.SetActive(rewarded);

                    if (rewarded)
                    {
                        // A reward that is not itself an upgrade card contributes its
                        // randomUpgradeCard, whose category and grade pick the icon style.
                        Reward carReward = carRewards[i].type == Reward.Type.UpgradeCard ? carRewards[i]
                            : carRewards[i].randomUpgradeCard;

                        UpgradePartPaintData.Style style =
                            _upgradePaintData.GetStyle(carReward.upgradeCategory, carReward.upgradeGrade);

                        parts[i].partIcon.spriteName = style.icon;
                        parts[i].partGrade.spriteName = style.iconGrade;
                        parts[i].partBkg.color = style.color;
                        parts[i].patrLabel.text = InfoCarData.CarClassToClassName(carReward.carClass);
                    }
                }
            }
        }

        if (!warmUP && buttonUpgrade)
        {
            UpgradeData2.UpgradeGrade availableGrade = UpgradeData2.GetMaxAvailableUpgrade();
            bool gradeFx = availableGrade != UpgradeData2.UpgradeGrade.Nothing && buttonUpgrade.isEnabled;
            // After a loss with an upgrade available, the button itself animates. After a win, the
            // coloured frame is shown instead.
            buttonUpgrade.GetComponent<Animator>().SetBool("fx", !raceResult && gradeFx);
            // For example, grade value 3 with two colours gives min(2, 1) = index 1. With no
            // colours the clamp gives -1, which is why the colour is set only when the list is
            // non-empty.
            int frameColor = Mathf.Clamp((int)availableGrade - 1, 0, upgradeFxColors.Count - 1);
            if (buttonUpgradeFrame)
            {
                if (upgradeFxColors.Count > 0)
                {
                    buttonUpgradeFrame.GetComponent<AnimatedColor>().color = upgradeFxColors[frameColor];
                }
                buttonUpgradeFrame.gameObject.SetActive(raceResult && gradeFx);
            }
        }

        //populate daily race
        if (!warmUP)
        {
            // When Race.IgnoreStats() is true, only the daily-race check runs. Otherwise the
            // restart buttons are set and each mode populator runs, and each one returns early
            // when its mode does not apply.
            if (Race.IgnoreStats())
            {
                CheckForDaily();
            }
            else
            {
                // Race-again replaces restart only after a win on a level with raceItAgain. The
                // restart button is clickable only after a loss.
                bool raceAgainAvalible = raceResult && levelData.raceItAgain;
                if (restartButton)
                {
                    restartButton.isEnabled = !raceResult;
                    restartButton.gameObject.SetActive(!raceAgainAvalible);
                }
                if (raceAgain)
                    raceAgain.gameObject.SetActive(raceAgainAvalible);

                Populate_Underground();
                Populate_Boss();
                Populate_Ladder();
                PopulateVP();
            }
        }

        carInfoDesk.enabled = true;

        // Freezes every rect of the screen for the warm-up, then unfreezes the car info desk's
        // rects so that panel stays live.
        if (warmUP)
        {
            _freezedRects = GetComponentsInChildren<UIRect>();
            for (int i = 0; i < _freezedRects.Length; ++i)
                _freezedRects[i].Freeze();

            UIRect[] freeRects = carInfoDesk.GetComponentsInChildren<UIRect>();
            for (int i = 0; i < freeRects.Length; ++i)
                freeRects[i].UnFreeze();
        }

        // Re-enables all active widgets and panels under the tvOS control, in warm-up and in real
        // passes alike.
        if (tvOsControl)
        {
            UIWidget[] widgets = tvOsControl.GetComponentsInChildren<UIWidget>(false);
            foreach (UIWidget widget in widgets)
                widget.enabled = true;

            UIPanel[] panels = tvOsControl.GetComponentsInChildren<UIPanel>(false);
            foreach (UIPanel panel in panels)
                panel.enabled = true;
        }
    }

    /// <summary>
    /// Full activation sequence. It hides the HUD, blocks input with the shield, keeps the camera
    /// off for animDelay, and may hand off to the fame screen. It then populates with real data,
    /// plays "show", marks the screen activated, enables saving and raises OnActivated a frame
    /// later.
    /// </summary>
    IEnumerator ActivateAsync()
    {
        var hud = ScreenController.instance.GetScreen<HudParts>();
        if (hud)
            hud.gameObject.SetActive(false);
        shield.gameObject.SetActive(true);

        NetworkHelper.UpdateStatus();

        var stats = _raceStats.GetCarStats("player");
        // On a false start the camera delay drops to half a second. After this run animDelay is 0,
        // so later activations show at once.
        if (stats.falseStart)
            animDelay = 0.5f;
        {
            Camera camera = gameObject.GetComponentInChildren<Camera>();
            camera.enabled = false;
            yield return new WaitForSeconds(animDelay);
            animDelay = 0;
            camera.enabled = true;
        }

        // A new fame level pushes that screen and stops here with activated still false. The next
        // Activate then runs this whole sequence again.
        if (Fame.instance.newLevel)
        {
            ScreenController.instance.PushScreen<NewFameLevel>(true);
            yield break;
        }

        var controller = _race.GetComponent<WinConditionalController>();
        // This local shadows the raceResult property. The property is set inside Populate.
        var raceResult = controller.CheckWinConditionals();
        if (raceResult && MenuTips.TipIsShowed(MenuTips.TipType.ResultScreenUpgradeButton))
        {
            _waitPlayItemLoded = true;
            _isPlayItemAdsLoadedSuccess = false;
        }
        else
        {
            _waitPlayItemLoded = false;
            _isPlayItemAdsLoadedSuccess = false;
        }

        PlaySound(raceResult);
        
        Populate(false);

        titleAnimator.SetBool("win", raceResult);
        
        if (_playerCar)
            titleAnimator.SetBool("breakdown", _playerCar.crashed);

        bool animFinished = false;
        // The loop below polls until the animation's completion callback sets animFinished.
        startAnim.Play("show", 32, string.Empty, () => animFinished = true);

        while (!animFinished)
            yield return null;

        activated = true;
        // Saving is turned on only after the show animation has finished.
        Settings.EnableSaving();
        shield.gameObject.SetActive(false);

        yield return null;

        // Handlers run one frame after activated is set and the shield is lowered.
        if (OnActivated != null)
            OnActivated();
    }

    private void OnPlaytemAdsLoaded(bool success)
    {
        _waitPlayItemLoded = false;
        _isPlayItemAdsLoadedSuccess = success;
    }

    public override void Activate()
    {
        StartCoroutine(WaitAndActivate());
    }

    /// <summary>
    /// The frame wait lets the screen controller finish the transition first. Buttons are enabled
    /// whether or not activation ran.
    /// </summary>
    IEnumerator WaitAndActivate()
    {
        yield return null;
        carInfoDesk.optionsButton.isEnabled = true;

        if (!activated)
            yield return StartCoroutine(ActivateAsync());

        EnableButtons(true);
    }

    /// <summary>
    /// Warm-up pass: lays out the screen with zero money and freezes it before it is shown.
    /// </summary>
    public override void Preload()
    {
        Populate(true);
    }

    /// <summary>
    /// OnDeactivate enables the buttons, while Deactivate below disables them. Both changes are
    /// applied two frames later.
    /// </summary>
    public override void OnDeactivate()
    {
        base.OnDeactivate();
        EnableButtons(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        EnableButtons(false);
    }

    public void EnableButtons(bool state)
    {
        StartCoroutine(WaitAndEnableButtons(state));
    }


    /// <summary>
    /// Waits two frames before applying the state. The car info desk's input is set to true in
    /// every case, while its bank and gas buttons follow the state.
    /// </summary>
    IEnumerator WaitAndEnableButtons(bool state)
    {
        yield return null;
        yield return null;
        input.inputAccept = state;

        ScreenController.ScreenInput.SetInput(carInfoDesk.gameObject, true);
        carInfoDesk.bankButtonEnable = state;
        carInfoDesk.EnableGasButton(state);
    }

    /// <summary>
    /// The first call shows the rating popup, passing the race result and handing it nextAction to
    /// run afterwards. Every later call runs nextAction immediately.
    /// </summary>
    void RateUs(Action nextAction)
    {
        if (rateUsChecked)
            nextAction();
        else
        {
            rateUsChecked = true;
            RateUsPopup.CheckAndShow(raceResult, nextAction);
        }
    }

    /// <summary>
    /// Pushes the screen to open next, then loads the next level's scene after a win, or the garage
    /// after a win without a next level or after a loss. The win comics always come from the
    /// current level data, even when nextData points to the next level.
    /// </summary>
    public void LoadGarage()
    {
        Settings.Instance.SharedData.Push("Screen", "MapScreen_3dmap");
        var winCondition = _race.GetComponent<WinConditionalController>();
        if (winCondition.CheckWinConditionals())
        {

            string map = "Garage";
            LevelData nextData = Settings.Instance.levelData;
            if (nextData != null && nextData.next)
            {
                nextData = nextData.next;
                map = nextData.sceneName;
            }
            ActionButton.LoadScene(map, nextData, Settings.Instance.levelData.comicsOnWin);
        }
        else
            ActionButton.LoadScene("Garage", Settings.Instance.levelData, Settings.Instance.levelData.comicsOnLose);
    }

    public void LoadUpgradeScreen()
    {
        var winCondition = _race.GetComponent<WinConditionalController>();
        var winRace = winCondition.CheckWinConditionals();
        // Works on an instantiated copy, so setting sceneName and comics does not change the
        // shared level data.
        LevelData nextData = UnityEngine.Object.Instantiate(Settings.Instance.levelData);
        nextData.sceneName = "Garage";
        nextData.comics = winRace ? nextData.comicsOnWin : nextData.comicsOnLose;
        Settings.Instance.SharedData.Push("Screen", "UpgradeScreen4");

        // Only the first card reward is passed on, so the upgrade screen can open on that card's
        // category and grade.
        var carRewards = Settings.Instance.levelData.GetUpgardeCardRewards();
        if (carRewards != null && carRewards.Count > 0)
        {
            Reward carReward = carRewards[0].type == Reward.Type.UpgradeCard ? carRewards[0]
                : carRewards[0].randomUpgradeCard;
            Settings.Instance.SharedData.Push("UpgradeCategory", carReward.upgradeCategory);
            Settings.Instance.SharedData.Push("UpgradeGrade", carReward.upgradeGrade);
        }

        ActionButton.LoadScene(nextData.sceneName, nextData, null);
    }

    /// <summary>
    /// Ignored unless this is the current screen and activation has finished. Gas is spent first.
    /// If that fails, the gas popup's callback calls Restart again with the same flag, and the gas
    /// check runs again.
    /// </summary>
    void Restart(bool newRaceStuffing = false)
    {
        if (!isCurrent || !activated)
            return;
        if(GasData.SpendGasForRace())
        {   
            ActionButton.Restart(newRaceStuffing);
        }
        else
        {
            GasPopup.Show(() =>
                {
                    Restart(newRaceStuffing);
                });
        }
    }

    void OnDisable()
    {
        // Zeroing the countdown makes the music-restore coroutine push the music on its next step
        // instead of waiting out the timeout.
        if (restoreTimeout != null)
            restoreTimeout.timeout = 0;
        // Drops any pending championship or league subscription made by PopulateVP.
        OnDisableChampionshipScreen();
    }

    void OnEnable()
    {

    }

    #region BOSS POPULATE 2

    /// <summary>
    /// Layout for a custom race with two player cars and two opponents. Player cars take record
    /// slots 0 and 1 and opponents take 2 and 3, in race.cars order. The level data must have at
    /// least two entries in playerData and opponentData.
    /// </summary>
    void Populate_Boss2()
    {
        //get level data        
        LevelData levelData = Settings.Instance.levelData;
        // Separate counters hand out slots. For example, cars ordered player, opponent, player,
        // opponent get slots 0, 2, 1, 3.
        int player = 0;
        int opponent = 2;
        List<RaceStats.DriverStats> drivers = _raceStats.GetDriversStats();
        // All player cars share the first player driver stats and all opponent cars share the
        // first opponent stats. Only the car stats differ per car.
        RaceStats.DriverStats playerStats = drivers.Find(st => st.isPlayer);
        RaceStats.DriverStats opponentStats = drivers.Find(st => !st.isPlayer);


        // A slot keeps time 0 unless that car finished successfully. The team sums below use this
        // to hide a total when either car failed.
        float[] raceTime = new float[4];

        // Slots 1 to 3 are first filled from level data, so they have content even if no car is
        // mapped to them below.
        playerRecords[1].SetupEmpty(levelData.playerData[1].RuntimeRating, levelData.playerData[1].storyName, levelData.playerData[1].car, levelData.playerData[1].PresetId);
        playerRecords[2].SetupEmpty(levelData.opponentData[0].RuntimeRating, levelData.opponentData[0].storyName, levelData.opponentData[0].car, levelData.opponentData[0].PresetId);
        playerRecords[3].SetupEmpty(levelData.opponentData[1].RuntimeRating, levelData.opponentData[1].storyName, levelData.opponentData[1].car, levelData.opponentData[1].PresetId);

        var race = Race.Instance;
        foreach (var car in race.cars)
        {
            int i = car.isPlayerCar ? player++ : opponent++;

            //get car stats
            RaceStats.CarStats carStats = _raceStats.GetCarStats(car);
            RaceStats.DriverStats driverStats = car.isPlayerCar ? playerStats : opponentStats;
            string name = car.isPlayerCar ? levelData.playerData[i].storyName : levelData.opponentData[i - 2].storyName;
            float raiting = car.GetComponent<CarUpgradeData>().raiting;

            if (driverStats != null && carStats != null)
            {
                if (carStats.success)
                {
                    raceTime[i] = carStats.raceTime;
                }

                playerRecords[i].Setup(modificator, driverStats, carStats, raiting, false, raceResult, name);
            }
        }

        // A team total is shown only when both of its cars have a positive time. For example,
        // 10.512 + 10.730 gives "21.242".
        if (raceTime[0] > Mathf.Epsilon && raceTime[1] > Mathf.Epsilon)
            summTimeabel1.text = (raceTime[0] + raceTime[1]).ToString("F3");
        else
            summTimeabel1.gameObject.SetActive(false);

        if (raceTime[2] > Mathf.Epsilon && raceTime[3] > Mathf.Epsilon)
            summTimeabel2.text = (raceTime[2] + raceTime[3]).ToString("F3");
        else
            summTimeabel2.gameObject.SetActive(false);

        // Slot 0's state is updated with the race result and the player team's summed time.
        playerRecords[0].UpdateRecordState(raceResult, (raceTime[0]) + (raceTime[1]));
    }

    #endregion

    #region BOSS POPULATE

    [Header("Boss")]
    public UILabel summTimeabel1;
    public UILabel summTimeabel2;

    /// <summary>
    /// Runs only for custom races. It turns off every upgrade path and then uses either the two-car
    /// team layout or a one-against-one layout. In the one-against-one layout the winner is listed
    /// first, race times are blanked and only the first two money rows remain.
    /// </summary>
    void Populate_Boss()
    {
        //get level data        
        var levelData = Settings.Instance.levelData;
        if (levelData != null && levelData.raceType == LevelData.RaceType.Custom)
        {
            enableUpgradeButton = false;
            buttonUpgradeFrame.gameObject.SetActive(false);
            parts.ForEach(part => { var btn = part.root.GetComponentInChildren<UIButton>(); if (btn) btn.isEnabled = false; });

            if (levelData.playerCars.Count > 1)
            {
                Populate_Boss2();
            }
            else
            {
                List<RaceStats.DriverStats> drivers = _raceStats.GetDriversStats();
                var playerStats = drivers.Find(st => st.isPlayer);
                var playerCarStats = _raceStats.GetCarStats(playerStats.driverName);
                //opponent and player name
                string playerName = driverNames.playerName;

                // RecordsNum(2) decides whether there is room for the opponent's row. A false
                // start also limits the screen to the player's record.
                int availableRecordsCount = modificator.RecordsNum(2);

                if (playerCarStats.falseStart || availableRecordsCount == 1)
                {
                    playerRecords[0].Setup(modificator, playerStats, playerCarStats, (float)Settings.Instance.currentCar.Rating, false, raceResult, playerName);
                }
                else
                {
                    // The drag-distance enum value, cast to int, is passed to the opponent rating
                    // lookup together with the first opponent's time.
                    int hackDistance = (int)Settings.Instance.levelData.dragDistance;
                    var opponentStats = drivers.Find(st => !st.isPlayer);
                    var opponentCarStats = _raceStats.GetCarStats(opponentStats.driverName);
                    // The indexer throws if the opponent's driver name is not in the level's
                    // opponent list.
                    string opponentName = storyNames[opponentStats.driverName];

                    float opponentRaiting = Opponents.Instance.GetRating(opponentCarStats.carName, hackDistance,
                        levelData.opponentData[0].Time);

                    // Scene custom, 2p race.
                    if (raceResult)
                    {
                        // On a win the player takes row 0; on a loss the opponent does.
                        playerRecords[0].Setup(modificator, playerStats, playerCarStats, (float)Settings.Instance.currentCar.Rating, false, raceResult, playerName);
                        playerRecords[1].Setup(modificator, opponentStats, opponentCarStats, opponentRaiting, false, raceResult, opponentName);
                    }
                    else
                    {
                        playerRecords[0].Setup(modificator, opponentStats, opponentCarStats, opponentRaiting, false, raceResult, opponentName);
                        playerRecords[1].Setup(modificator, playerStats, playerCarStats, (float)Settings.Instance.currentCar.Rating, false, raceResult, playerName);
                    }
                }

                playerRecords[0].raceTime.text = string.Empty;
                playerRecords[1].raceTime.text = string.Empty;

                playerRecordsAnimator.SetInteger("playersNum", availableRecordsCount);

                // Only rows 0 and 1 stay visible. Row 1 takes row 3's name and value text, so it
                // shows the near-miss line that Populate filled in.
                moneyRewards.ForEach(reward => reward.root.SetActive(false));
                moneyRewards[0].root.SetActive(true);
                moneyRewards[1].root.SetActive(true);
                moneyRewards[1].rewardName.text = moneyRewards[3].rewardName.text;
                moneyRewards[1].rewardValue.text = moneyRewards[3].rewardValue.text;
            }
        }
    }
    #endregion

    #region Championship

    [Header("Championship")]
    public GameObject RewardsGroup;
    [Header("Championship - Bottom")]
    [SerializeField]private ChampionshipPlaceResult placesResultFetty;
    [SerializeField]
    private ChampionshipPlaceResult placesResultTricolor;

    /// <summary>
    /// The tricolor result panel is the one used for all place updates.
    /// </summary>
    private ChampionshipPlaceResult placesResult
    {
        get { return placesResultTricolor; }
    }

    /// <summary>
    /// Each bonus text is localised and then formatted with its percent. The matching value label
    /// shows the VP amount.
    /// </summary>
    [Space(10)]
    public string vpRewardText = "REWARD x 1.{0}";
    public UILabel vpRewardTextLabel, vpRewardLabel;
    [Space(10)]
    public string lastChampBonusText = "Last Champ Bonus +{0}%";
    public UILabel lastChampBonusTextLabel, lastChampBonusLabel;
    [Space(10)]
    public string carClassText = "Car Class Bonus +{0}%";
    public UILabel carClassTextLabel, carClassLabel;
    [Space(10)]
    public string carModelText = "Car of the Day +{0}%";
    public UILabel carModelTextLabel, carModelLabel;
    [Space(10)]
    public string carRaceText = "Race car Bonus +{0}%";
    public UILabel carRaceTextLabel, carRaceLabel;

    [Space(10)]
    public GameObject gsBonusRoot;
    public UILabel bonusForGSGamekitLabel;
    public UILabel bonusForGSGamekit;

    [Space(10)]
    public GameObject totalVPGroup;
    public UILabel totalVPBonus;

    #region Booster
    [Header("Championship - Booster")]
    public GameObject buyBoosterGroup;
    public GameObject hasBoosterGroup;
    public UIButton buyButton;
    public UILabel boosterCountTxt;
    public string boosterText = "Booster Bonus +{0}%";
    public UILabel boosterTextLabel, boosterLabel;
    public UILabel totalVPBoosterLabel;
    public Color disabledTotalVpColor;
    private Color normalTotalVpColor;
    #endregion

    #region Championship - Bottom

    /// <summary>
    /// True while this screen waits on a result event. OnDisableChampionshipScreen uses it to
    /// unsubscribe exactly once.
    /// </summary>
    private bool eventWait;
    /// <summary>
    /// VP earned before bonuses. The percent overload of FillLabels reads it when computing each
    /// bonus amount.
    /// </summary>
    private int baseValue;

    public string place2nd = "2nd Place";
    public string place3nd = "3rd Place";

    private void Awake()
    {
        if (totalVPBonus)
        {
            // Keeps the label's starting colour, so SetColor can switch between it and
            // disabledTotalVpColor.
            normalTotalVpColor = totalVPBonus.color;
        }
    }

    /// <summary>
    /// Removes DrawVP from the championship event and clears the league callback. It does this only
    /// while eventWait is set.
    /// </summary>
    private void OnDisableChampionshipScreen()
    {
        if (eventWait)
        {
            Championship.Instance.onRaceUpdate -= DrawVP;
            LeaguesManager.instance.onRaceProcessed = null;
            eventWait = false;
        }
    }

    /// <summary>
    /// Runs only on the championship variant of the screen. If the server result is still being
    /// processed, the reward panels stay hidden and DrawVP is subscribed to the league or
    /// championship completion event. Otherwise it draws at once.
    /// </summary>
    private void PopulateVP()
    {
        if (!isChampionshipScreen)
        {
            return;
        }
        buyButton.AddOnClick(new EventDelegate(BuyBooster));
        if (LeaguesManager.featureEnabled)
        {
            if (LeaguesManager.instance.raceProcessing)
            {
                RewardsGroup.SetActive(false);
                placesResult.SetActive(false);
                LeaguesManager.instance.onRaceProcessed += DrawVP;
                eventWait = true;
            }
            else
            {
                DrawVP(LeaguesManager.instance.raceResult);
            }
        }
        else
        if (Championship.Instance.RaceResultInProgress)
        {
            RewardsGroup.SetActive(false);
            placesResult.SetActive(false);
            Championship.Instance.onRaceUpdate += DrawVP;
            eventWait = true;
        }
        else
        {
            DrawVP(Championship.Instance.RaceResponse);
        }
    }

    /// <summary>
    /// Bonus value in integer arithmetic, truncated. For example, baseValue 250 at 15% gives 3750 /
    /// 100 = 37.
    /// </summary>
    private void FillLabels(string format, UILabel descr, int descrP, UILabel value)
    {
        descr.text = string.Format(LocaleContainer.Process(format), descrP);
        value.text = (baseValue * descrP / 100).ToString();
    }
    private void FillLabels(string format, UILabel descr, int descrP, UILabel value, int valueP)
    {
        descr.text = string.Format(LocaleContainer.Process(format), descrP);
        value.text = valueP.ToString();
    }
    private void FillLabels(string format, UILabel descr, string descrP, UILabel value, string valueP)
    {
        descr.text = string.Format(LocaleContainer.Process(format), descrP);
        value.text = valueP;
    }

    /// <summary>
    /// Draws the championship VP breakdown. A null response zeroes every line and hides the total.
    /// Otherwise it fills each bonus and then either shows the owned booster, or offers a booster
    /// with a preview total while the active total is highlighted.
    /// </summary>
    private void DrawVP(com.cyrevex.dragracing.protocol.championship.ChampionshipRaceResponse response)
    {
        if (response == null)
        {
            FillLabels(vpRewardText, vpRewardTextLabel, "0", vpRewardLabel, "0");
            FillLabels(lastChampBonusText, lastChampBonusTextLabel, "0", lastChampBonusLabel, "0");
            FillLabels(carClassText, carClassTextLabel, "0", carClassLabel, "0");
            FillLabels(carModelText, carModelTextLabel, "0", carModelLabel, "0");
            FillLabels(carRaceText, carRaceTextLabel, "0", carRaceLabel, "0");
            FillLabels(boosterText, boosterTextLabel, "0", boosterLabel, "0");

            totalVPBonus.text = "0";
            totalVPGroup.SetActive(false);
            RewardsGroup.SetActive(true);

            buyBoosterGroup.SetActive(false);
            placesResult.SetActive(false);
            placesResult.UpdatePlaceGroup(0);
            return;
        }

        buyBoosterGroup.SetActive(true);
        totalVPGroup.SetActive(true);

        baseValue = response.ScoreEearnedWithoutBonus;
        // The first line's number is the count of tournament rounds played, and its value is the
        // unboosted VP.
        FillLabels(vpRewardText, vpRewardTextLabel, Tournament.current.RoundPlayed(), vpRewardLabel, baseValue);
        FillLabels(lastChampBonusText, lastChampBonusTextLabel, response.BonusPreviousChampionshipInPercent, lastChampBonusLabel);
        FillLabels(carClassText, carClassTextLabel, response.BonusCarClassInPercent, carClassLabel);
        FillLabels(carModelText, carModelTextLabel, response.BonusCarInPercent, carModelLabel);
        FillLabels(carRaceText, carRaceTextLabel, response.BonusRaceCarInPercent, carRaceLabel);

        if (response.BonusPurchasedBoosterInPercent > 0)
        {
            FillLabels(boosterText, boosterTextLabel, response.BonusPurchasedBoosterInPercent, boosterLabel);

            buyButton.SetActiveSafe(false);
            buyBoosterGroup.SetActive(false);
            hasBoosterGroup.SetActive(true);

            totalVPBoosterLabel.text = response.ScoreEearnedWithBonus.ToString();
            // With a booster owned, the plain total removes the rounded-up booster share. For
            // example, with-bonus 330, base 200 and a 50% booster give 330 - 100 = 230.
            totalVPBonus.text = (response.ScoreEearnedWithBonus - Mathf.CeilToInt(response.ScoreEearnedWithoutBonus * response.BonusPurchasedBoosterInPercent / 100F)).ToString();

            SetColor(totalVPBoosterLabel, normalTotalVpColor);
            SetColor(totalVPBonus, disabledTotalVpColor);
        }
        else
        {
            boosterPrice = BoosterData.GetBoosterPrice(BoosterData.Type.VPBooster);
            buyButton.SetActiveSafe(true);
            // The buy offer is shown only after a won race.
            buyBoosterGroup.SetActive(raceResult);
            hasBoosterGroup.SetActive(false);
            boosterCountTxt.text = Money.ToStringPremium(boosterPrice.premium);

            totalVPBonus.text = response.ScoreEearnedWithBonus.ToString();
            // Preview if a booster were bought. For example, with-bonus 230 and base 200 give
            // ceil(230 + 100) = 330.
            totalVPBoosterLabel.text = Mathf.CeilToInt(response.ScoreEearnedWithBonus + response.ScoreEearnedWithoutBonus * 0.5F).ToString();

            SetColor(totalVPBonus, normalTotalVpColor);
            SetColor(totalVPBoosterLabel, disabledTotalVpColor);
        }

        // Pushes the server's rank, total and participant count into the championship state before
        // the place panel is updated.
        Championship.Instance.UpdateCurrentStatus(response.Rank, response.ScoreTotal, response.Participants);
        placesResult.SetActive(raceResult);
        placesResult.UpdatePlaceGroup(response.RankEarned);
    }

    /// <summary>
    /// League version of the VP breakdown. Totals are computed here rather than taken from the
    /// response, and the bonus-root group is hidden while its labels are still filled.
    /// </summary>
    private void DrawVP(com.cyrevex.dragracing.protocol.grouptournament.ProcessRaceResultResponse response)
    {
        gsBonusRoot.SetActiveSafe(false);
        if (response == null)
        {
            FillLabels(vpRewardText, vpRewardTextLabel, "0", vpRewardLabel, "0");
            FillLabels(lastChampBonusText, lastChampBonusTextLabel, "0", lastChampBonusLabel, "0");
            FillLabels(carClassText, carClassTextLabel, "0", carClassLabel, "0");
            FillLabels(carModelText, carModelTextLabel, "0", carModelLabel, "0");
            FillLabels(carRaceText, carRaceTextLabel, "0", carRaceLabel, "0");
            FillLabels(boosterText, boosterTextLabel, "0", boosterLabel, "0");

            totalVPBonus.text = "0";
            totalVPGroup.SetActive(false);
            RewardsGroup.SetActive(true);

            buyBoosterGroup.SetActive(false);
            placesResult.SetActive(false);
            placesResult.UpdatePlaceGroup(0);
            return;
        }

        buyBoosterGroup.SetActive(true);
        totalVPGroup.SetActive(true);

        baseValue = response.ScoreEearnedWithoutBonus;
        FillLabels(vpRewardText, vpRewardTextLabel, Tournament.current.RoundPlayed(), vpRewardLabel, baseValue);
        FillLabels(lastChampBonusText, lastChampBonusTextLabel, response.BonusPreviousTournamentInPercent, lastChampBonusLabel);
        FillLabels(carClassText, carClassTextLabel, response.BonusCarClassInPercent, carClassLabel);
        FillLabels(carModelText, carModelTextLabel, response.BonusCarInPercent, carModelLabel);
        FillLabels(carRaceText, carRaceTextLabel, response.BonusRaceCarInPercent, carRaceLabel);

        float bonus1 = baseValue * response.BonusPreviousTournamentInPercent / 100f;
        float bonus2 = baseValue * response.BonusCarClassInPercent / 100f;
        float bonus3 = baseValue * response.BonusCarInPercent / 100f;
        float bonus4 = baseValue * response.BonusRaceCarInPercent / 100f;
        // Base plus the four percent bonuses, all from the same base. For example, base 100 with
        // 10, 20, 0 and 5 percent gives 135. A 10% gamekit bonus then adds 13.5, for 148.5.
        float total = (baseValue + bonus1 + bonus2 + bonus3 + bonus4);
        float bonusGS = total * response.GamekitBonusScore / 100f;
        total += bonusGS;

        bonusForGSGamekitLabel.text = string.Format("Бонус за игру на приставке GS Gamekit");
        bonusForGSGamekit.text = Mathf.CeilToInt(bonusGS) + "";
        
        float backedBonus = total * 0.5f;
        // Shown totals are rounded up. In the example, the plain total is 149 and the boosted one
        // is ceil(148.5 × 1.5) = 223.
        totalVPBonus.text = Mathf.CeilToInt(total) + "";
        totalVPBoosterLabel.text = Mathf.CeilToInt(total + backedBonus) + "";

        // The booster amount shown is half the total whatever percent the response gives, for
        // example ceil(74.25) = 75. Only the label text uses the percent.
        if (response.BonusPurchasedBoosterInPercent > 0)
        {
            boosterTextLabel.text = string.Format(LocaleContainer.Process(boosterText), response.BonusPurchasedBoosterInPercent);
            boosterLabel.text = Mathf.CeilToInt(backedBonus) + "";

            buyButton.SetActiveSafe(false);
            buyBoosterGroup.SetActive(false);
            hasBoosterGroup.SetActive(true);

            SetColor(totalVPBoosterLabel, normalTotalVpColor);
            SetColor(totalVPBonus, disabledTotalVpColor);
        }
        else
        {
            boosterPrice = BoosterData.GetBoosterPrice(BoosterData.Type.VPBooster);
            buyButton.SetActiveSafe(true);
            buyBoosterGroup.SetActive(raceResult);
            hasBoosterGroup.SetActive(false);
            boosterCountTxt.text = Money.ToStringPremium(boosterPrice.premium);

            SetColor(totalVPBonus, normalTotalVpColor);
            SetColor(totalVPBoosterLabel, disabledTotalVpColor);
        }
        placesResult.SetActive(raceResult);
        // The place panel uses the league manager's current place instead of a value from the
        // response.
        placesResult.UpdatePlaceGroup(LeaguesManager.instance.currentPlace);
    }

    /// <summary>
    /// Sets the colour on the label's own AnimatedColor and on every one in its hierarchy. The
    /// label must carry an AnimatedColor itself.
    /// </summary>
    private void SetColor(UILabel go, Color color)
    {
        go.GetComponent<AnimatedColor>().color = color;
        foreach (var animColor in go.GetComponentsInChildren<AnimatedColor>())
        {
            animColor.color = color;
        }
    }

    /// <summary>
    /// Set by DrawVP when no booster is owned. BuyBooster charges this price.
    /// </summary>
    private Money boosterPrice;

    /// <summary>
    /// If the player cannot afford the booster, the bank opens with this price. Otherwise, once the
    /// league or championship allows the purchase, the price is spent, a VP booster starting now is
    /// added, the profile is saved, and the result is recomputed. A one-shot handler then redraws
    /// the panel.
    /// </summary>
    private void BuyBooster()
    {
        if (!boosterPrice.CanIbuyIt())
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.ChampionshipBoosterOnResult, boosterPrice);
            return;
        }

        if (LeaguesManager.featureEnabled)
        {
            if (!LeaguesManager.instance.CanBuyVPBooster())
            {
                return;
            }

            //spendIt
            boosterPrice.SpendIt(Money.SpendType.ChampionshipBooster);

            //apply booster
            buyButton.SetActiveSafe(false);
            UndergroundBoosterScreen.currentBoosters.Add(BoosterData.Type.VPBooster, BoosterData.GetBoosterDuration(BoosterData.Type.VPBooster), BoosterData.GetBoosterAmount(BoosterData.Type.VPBooster), DateTime.UtcNow.Ticks);
            Settings.Instance.profile.Boosters = Tournament.current.boosters.AsNetwork();
            UndergroundBoosterScreen.PurchaseEvent(BoosterData.Type.VPBooster);
            Settings.Instance.SaveProfile();

            // Asks the league to process the race again with the booster, then redraws when the
            // result arrives.
            LeaguesManager.instance.ProcessRace(true, true);
            LeaguesManager.instance.onRaceProcessed += Instance_onRaceUpdate;
            return;
        }

        if (!Championship.Instance.CanBuyVPBooster())
        {
            return;
        }

        //spendIt
        boosterPrice.SpendIt(Money.SpendType.ChampionshipBooster);

        //apply booster
        buyButton.SetActiveSafe(false);
        UndergroundBoosterScreen.currentBoosters.Add(BoosterData.Type.VPBooster, BoosterData.GetBoosterDuration(BoosterData.Type.VPBooster), BoosterData.GetBoosterAmount(BoosterData.Type.VPBooster), DateTime.UtcNow.Ticks);
        Settings.Instance.profile.Boosters = Tournament.current.boosters.AsNetwork();
        UndergroundBoosterScreen.PurchaseEvent(BoosterData.Type.VPBooster);
        Settings.Instance.SaveProfile();

        // Passes the owned boosters to the championship, whose update event then triggers the
        // redraw.
        Championship.Instance.OnBoosterBuy(UndergroundBoosterScreen.currentBoosters.Owned());
        Championship.Instance.onRaceUpdate += Instance_onRaceUpdate;
    }

    private void Instance_onRaceUpdate(com.cyrevex.dragracing.protocol.championship.ChampionshipRaceResponse responce)
    {
        // Unsubscribes before drawing, so each championship update after a purchase redraws once.
        Championship.Instance.onRaceUpdate -= Instance_onRaceUpdate;
        DrawVP(responce);
    }
    private void Instance_onRaceUpdate(com.cyrevex.dragracing.protocol.grouptournament.ProcessRaceResultResponse responce)
    {
        DrawVP(responce);
    }
    #endregion
    #endregion
    #region Ladder
    [Header("Online Ladder")]
    public GameObject instantRewardGroup;
    public UILabel inst_reward;
    public UILabel inst_place;
    public GameObject dailyRewardGroup;
    public UILabel daily_reward;
    public UILabel daily_place;
    public GameObject nxtdailyRewardGroup;
    public UILabel nxtdaily_reward;
    public UILabel nxtdaily_place;
    public string nextDailyLabel = "Next daily reward at {0} (+{1})";
    public UILabel placeBefore;
    public UILabel placeAfter;
    public UILabel placeLabel;
    /// <summary>
    /// Runs only for online ladder races. It rewires Next, fills the rank and reward panels, sets
    /// up the paid restart and loads avatars.
    /// </summary>
    void Populate_Ladder()
    {
        var levelData = Settings.Instance.levelData;
        if (!levelData || !levelData.levelsSequence || levelData.levelsSequence.mode != LevelsSequence.RaceEventMode.OnlineLadder)
            return;

        SetupNext();
        SetupRewards();
        SetupRestart();
        SetupAvatars();
    }

    void SetupAvatars()
    {
        var ladderInfo = OnlineLadderController.ladderInfo;
        var raceResult = OnlineLadderController.raceResult;

        // A defeated opponent's rank becomes the player's new rank. Without one, the player keeps
        // their own rank.
        string playerRank = (raceResult.defeatedOpponent != null ? raceResult.defeatedOpponent.Rank : ladderInfo.Player.Rank).ToString();

        //player
        var list = _raceStats.GetDriversStats();
        for (int i = 0; i < playerRecords.Count; i++)
        {
            if (i >= list.Count)
            {
                break;
            }

            var driverStat = list[i];
            LadderInit.OpponentInfo opponent;
            OnlineLadderController.opponentsInfo.TryGetValue(driverStat.driverName, out opponent);

            // If an opponent's server rating differs from the rating shown at the start, the shown
            // value is replaced with the server rating and the mismatch is logged.
            if (opponent != null && opponent.extInfo != null &&
                opponent.extInfo.CarInfo != null && opponent.extInfo.CarInfo.Rating > 0 &&
                opponent.extInfo.CarInfo.Rating != playerRecords[i].raitingLabel.rating)
            {
                Debug.LogErrorFormat("opponent rating is not equal. before start => {0} . on finish => {1}. {2} . Set start rating",
                    playerRecords[i].raitingLabel.rating, (float)opponent.extInfo.CarInfo.Rating, playerRecords[i].carName.text);
                playerRecords[i].raitingLabel.rating = (float)opponent.extInfo.CarInfo.Rating;
            }

            if (playerRecords[i].rank != null)
            {
                if (list[i].isPlayer)
                {
                    if (list[i].success)
                    {
                        // A successful player in slot 1 or 2 gets a "2nd" or "3rd" place label,
                        // but only if another record row follows.
                        if (i == 1 || i == 2)
                        {
                            if (playerRecords.Count > i + 1 && placeLabel)
                            {
                                placeLabel.text = i == 1 ? place2nd : place3nd;
                            }
                        }
                    }
                    playerRecords[i].driverName.text = SocialHelper.instance.userName;
                    playerRecords[i].rank.text = playerRank;
                }
                else
                {
                    // The defeated opponent is shown with the player's old rank, and the two swap
                    // places. Other opponents keep their own rank.
                    playerRecords[i].rank.text = (opponent.opponent == raceResult.defeatedOpponent ? ladderInfo.Player.Rank : opponent.opponent.Rank).ToString();
                }
            }

            if (playerRecords[i].avatar == null)
            {
                continue;
            }

            // Avatars come from already started WWW requests. The texture is read as it is at this
            // moment.
            WWW imageWWW = null;
            if (driverStat.isPlayer)
            {
                imageWWW = LadderInit.avatarUrl;
            }
            else if (opponent != null)
            {
                imageWWW = opponent.imageUrl;
            }
            if (imageWWW != null)
            {
                playerRecords[i].avatar.mainTexture = imageWWW.texture;
            }
        }
    }

    void SetupNext()
    {

        // Removes the handler added in Start, so the ladder result is committed before the garage
        // loads, without the league or rate-us steps.
        buttonNext.onClick.Clear();
        buttonNext.AddOnClick(new EventDelegate(this.OnCommitLadderResult));
        buttonNext.AddOnClick(new EventDelegate(LoadGarage));
    }

    void OnCommitLadderResult()
    {
        if (OnlineLadderController.ladderInfo.Player.Cheater)
        {
            return;
        }

        // Clears the shared "onlineladder" entry by pushing null.
        Settings.Instance.SharedData.Push<object>("onlineladder", null);

        var playerStats = _raceStats.GetDriverStats("player");
        if (!playerStats.success)
        {
            Debug.LogError("playerStats.success is null!");
            return;
        }
        com.cyrevex.dragracing.protocol.ladder.RaceStartResponse raceInfo = OnlineLadderController.startResponse;
        var raceResult = OnlineLadderController.raceResult;
        
        // Reports the place, the defeated opponent, the race time and the signed race context from
        // the start response.
        OnlineLadder.OnRaceResult((int)raceResult.place, raceResult.defeatedOpponent, raceResult.raceTime, raceInfo.RaceContextSigned);
    }

    void SetupRestart()
    {
        ObscuredInt n = OnlineLadderController.restartN;
        // Steps down to the highest restart column present in the table. For example, restartN 5
        // with columns "1" to "3" gives 3. At 0 the loop stops whether or not column "0" exists.
        while (n > 0 && !UpgradeData2.onlineLadder.HasColumn(n.ToString()))
            n--;

        int price = UpgradeData2.onlineLadder.GetValue("RestartPrices", n.ToString());

        restartPrice = new Money(0, price);

        undegroundRestart.onClick.Clear();
        undegroundRestart.gameObject.SetActive(true);
        undegroundRestart.isEnabled = !raceResult;
        undegroundRestartPrice.text = price.ToString();
        undegroundRestart.AddOnClick(new EventDelegate(OnAnotherLadderTry));
    }

    void OnAnotherLadderTry()
    {
        if (restartPrice.SpendIt(Money.SpendType.RestartOnlineLadder))
        {
            GameEvents.Push(GameEvents.Event.RestartOnlineLadder, "RestartN", OnlineLadderController.restartN.ToString(),
                                    "Place", OnlineLadderController.raceResult.place.ToString(), "Lvl", Fame.instance.level.ToString());
            ActionButton.Restart(false);
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.OnlineLadderRestart, restartPrice);
        }
    }

    /// <summary>
    /// Fills the rank change and the instant, daily and next-daily reward panels from the ladder
    /// result. A null result logs an error, hides the reward groups and shows the same rank before
    /// and after.
    /// </summary>
    void SetupRewards()
    {
        var ladderInfo = OnlineLadderController.ladderInfo;
        var raceResult = OnlineLadderController.raceResult;

        if (raceResult == null)
        {
            Debug.LogError("Online raceResult is null!");
            instantRewardGroup.gameObject.SetActive(false);
            dailyRewardGroup.gameObject.SetActive(false);
            if (nxtdailyRewardGroup)
                nxtdailyRewardGroup.gameObject.SetActive(false);

            placeBefore.text = ladderInfo.Player.Rank.ToString();
            placeAfter.text = placeBefore.text;
            return;
        }
        bool hasNextDailyReward = false;
        int nextDailyReward = 0;
        int needRanksForNextDaily = 0;
        int nextDailyRankNum = 0;
        int dailyReward = 0;

        int finalRank = raceResult.defeatedOpponent != null ? raceResult.defeatedOpponent.Rank : ladderInfo.Player.Rank;
        placeBefore.text = ladderInfo.Player.Rank.ToString();
        placeAfter.text = finalRank.ToString();

        if (raceResult.defeatedOpponent == null)
        {
            Debug.LogError("instantRewardGroup falSE!!!!");
            instantRewardGroup.gameObject.SetActive(false);
            dailyReward = ladderInfo.Player.DailyReward;
            // Rank 1 has no next daily tier. Otherwise the panel shows how many ranks remain to
            // it.
            hasNextDailyReward = ladderInfo.Player.Rank > 1;
            if (hasNextDailyReward)
            {
                nextDailyReward = ladderInfo.Player.NextReward;
                needRanksForNextDaily = ladderInfo.Player.Rank - ladderInfo.Player.NextRewardRank;
                nextDailyRankNum = ladderInfo.Player.NextRewardRank;
            }
        }
        else
        {
            hasNextDailyReward = raceResult.defeatedOpponent.Rank > 1;
            if (hasNextDailyReward)
            {
                nextDailyReward = raceResult.defeatedOpponent.NextReward;
                needRanksForNextDaily = raceResult.defeatedOpponent.Rank - raceResult.defeatedOpponent.NextRewardRank;
                nextDailyRankNum = raceResult.defeatedOpponent.NextRewardRank;
            }
            dailyReward = raceResult.defeatedOpponent.DailyReward;
            // Instant reward is 4 minus the finishing place. For example, place 1 gives 3, and
            // place 4 gives 0, which hides the group.
            int completeRaces = 4 - (int)raceResult.place;
            instantRewardGroup.gameObject.SetActive(completeRaces > 0);
            if (completeRaces > 0)
            {
                inst_reward.text = completeRaces.ToString();
                // Ranks gained. For example, moving from 50 to the defeated opponent's 42 shows 8.
                inst_place.text = (ladderInfo.Player.Rank - raceResult.defeatedOpponent.Rank).ToString();
            }
        }
        dailyRewardGroup.gameObject.SetActive(dailyReward > 0);
        if (dailyReward > 0)
        {
            daily_reward.text = dailyReward.ToString();
        }
        if (nxtdailyRewardGroup)
        {
            nxtdailyRewardGroup.gameObject.SetActive(hasNextDailyReward);
            if (hasNextDailyReward)
            {
                nxtdaily_reward.text = nextDailyReward.ToString();
                // For example, next tier rank 10 from rank 20 formats as "Next daily reward at 10
                // (+10)".
                nxtdaily_place.text = string.Format(LocaleContainer.Process(nextDailyLabel), nextDailyRankNum, needRanksForNextDaily);
            }
        }
    }

    //stages wins 0, first 1, second 2
    private static ObscuredInt[] dailyRestartPrices = new ObscuredInt[] { 5, 10, 20 };

    /// <summary>
    /// After a lost daily race, the free restart is hidden and a paid restart is offered. In every
    /// other case the restart button is shown but disabled and race-again is hidden.
    /// </summary>
    void CheckForDaily()
    {
        if (!raceResult
            && Settings.Instance.levelData.levelsSequence != null
            && Settings.Instance.levelData.levelsSequence.mode == LevelsSequence.RaceEventMode.DailyRaces)
        {
            restartButton.gameObject.SetActive(false);
            // The price is picked by stages won, from 5, 10 or 20 premium. A stage count outside 0
            // to 2 would index past the table.
            restartPrice = new Money(0, dailyRestartPrices[DailyRaceController.stagesWin]);
            undegroundRestartPrice.text = restartPrice.premium.ToString();
            undegroundRestart.gameObject.SetActive(true);
            undegroundRestart.isEnabled = true;
            onAnotherTry = new EventDelegate(RestartDaily);
            undegroundRestart.AddOnClick(onAnotherTry);
        }
        else
        {
            restartButton.gameObject.SetActive(true);
            restartButton.isEnabled = false;
            raceAgain.gameObject.SetActive(false);
        }
    }

    #endregion

    #region UNDERGROUND
    [Header("Underground")]
    public UIButton undegroundRestart;
    public UIButton undegroundLeave;
    public UILabel undegroundRestartPrice;
    public UIButton undegroundRestartFree;
    public UILabel undegroundRestartFreeText;
    public bool isChampionshipScreen;

    /// <summary>
    /// These delegates are created once and then reused on later populates.
    /// </summary>
    EventDelegate onNext;
    EventDelegate onAnotherTry;
    EventDelegate onLeave;
    Money restartPrice;

    /// <summary>
    /// Tournament-only setup. It creates the leave and retry delegates even when there is no
    /// tournament, then replaces the plain restart with a paid or free restart. After a loss it
    /// chooses between a free restart, a restart booster and a paid retry.
    /// </summary>
    void Populate_Underground()
    {
        if (onLeave == null)
            onLeave = new EventDelegate(LoadGarage);
        if (onAnotherTry == null)
            onAnotherTry = new EventDelegate(BuyAnotherTry);

        if (Tournament.current == null)
            return;

        if (!UpgradeData2.dataIsLoaded)
            UpgradeData2.ReloadTables();

        if (restartButton)
            restartButton.gameObject.SetActive(false);
        if (undegroundRestartFree)
            undegroundRestartFree.gameObject.SetActive(false);

        // The restart price comes from the booster table's "RestarAfterRace" row, in premium
        // currency.
        restartPrice = new Money(0, UpgradeData2.boosterData.GetValue("RestarAfterRace", "PremiumPrice"));

        undegroundRestartPrice.text = restartPrice.premium.ToString();
        undegroundRestart.gameObject.SetActive(true);
        undegroundRestart.AddOnClick(onAnotherTry);
        undegroundRestartFree.AddOnClick(onAnotherTry);
        undegroundLeave.AddOnClick(onLeave);

        // After a win, restart stays visible but disabled and Next continues the tournament.
        if (raceResult)
        {

            undegroundRestart.gameObject.SetActive(true);
            undegroundRestart.isEnabled = false;
            buttonNext.gameObject.SetActive(true);
            undegroundLeave.gameObject.SetActive(false);
        }
        else
        {
            // After a loss, Next also clears the current tournament.
            if (onNext == null)
                onNext = new EventDelegate(Tournament.ClearCurrent);
            buttonNext.AddOnClick(onNext);

            if (Tournament.current.freeRestart)
            {
                undegroundRestart.gameObject.SetActive(false);
                // Shows the remaining free restarts. For example, 3 allowed with 1 defeat shows
                // "3/3", and with 3 defeats shows "1/3".
                undegroundRestartFreeText.text = string.Format("{0}/{1}", Tournament.current.tournamentData.freeRestart - Tournament.current.defeatCount + 1, Tournament.current.tournamentData.freeRestart);
                undegroundRestartFree.gameObject.SetActive(true);
                buttonNext.gameObject.SetActive(false);
                undegroundLeave.gameObject.SetActive(true);
            }
            else if (Tournament.current.UseBooster(BoosterData.Type.Restart))
            {
                // When UseBooster returns true for a restart booster, VersusMode is turned off and
                // the player continues with Next.
                Tournament.current.VersusMode = false;
                undegroundRestart.isEnabled = false;
                buttonNext.gameObject.SetActive(true);
                undegroundLeave.gameObject.SetActive(false);
            }
            else
            {
                undegroundRestart.isEnabled = true;
                buttonNext.gameObject.SetActive(false);
                undegroundLeave.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Uses a free restart if one is available, or charges the restart price. It then sets
    /// VersusMode, clears the current tournament, saves, logs the restart and returns to the
    /// garage. If the player cannot pay, the bank opens with the price.
    /// </summary>
    void BuyAnotherTry()
    {
        string tag = "restart";

        if (Tournament.current.freeRestart || restartPrice.SpendIt(Money.SpendType.Tournament, tag))
        {
            Tournament.current.VersusMode = true;
            Tournament.ClearCurrent();
            Settings.Instance.SaveProfile();
            GameEvents.Push(GameEvents.Event.BuyRaceRestart, "Chapter", Career.currentChapter.ToString(),
                                    "RaceNumber", Tournament.current.RoundPlayed().ToString(), "Purchased", "AfterDefeat", "Lvl", Fame.instance.level.ToString());
            LoadGarage();

            // The analytics name is "TournamentRestartRace" plus rounds played plus one.
            string analyticEvent = string.Format("TournamentRestartRace{0}", Tournament.current.RoundPlayed() + 1);
            GSGroupGameEvents.LogEvent(analyticEvent);
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.RestartUndeground, restartPrice);
        }
    }

    /// <summary>
    /// Charges the daily restart price, logs the chapter, stage and level, and restarts the race in
    /// place. If payment fails, the bank opens.
    /// </summary>
    void RestartDaily()
    {
        if (restartPrice.SpendIt(Money.SpendType.RestartDailyRace))
        {
            GameEvents.Push(GameEvents.Event.RestartDailyRace, "Chapter", Career.currentChapter.ToString(),
                                    "RaceNumber",
                                    DailyRaceController.stage.ToString(),
                                    "Lvl", Fame.instance.level.ToString());
            ActionButton.Restart(false);
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.RestartDaily, restartPrice);
        }
    }

    #endregion
}
