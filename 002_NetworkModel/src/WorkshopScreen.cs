/*
 * Drives the workshop screen through a small state machine that Update polls every frame; each
 * state applies its UI layout once and then moves to a follow-up state. Changes to the bench from
 * WorkShopSlots lead to EmptySlots or NotEmptySlots and then UpdateSlider, which fills the
 * progress bar from the stacked cards and enters Up once the bar is full. The up button spends the
 * cards, stores a WorkshopInfo in the saved profile and starts a timer; SetTimer then Tick show
 * the countdown and a gold price to skip it, and CompleteTimer offers the complete button, which
 * grants the upgraded card and rebuilds the screen. The persisted workshop in Settings is the
 * source of truth, and OnEnable reloads state from it one frame after activation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class WorkshopScreen : IScreen
{
    public enum State
    {
        Idle,
        UpdateSlider,
        EmptySlots,
        NotEmptySlots,
        Up,
        SetTimer,
        Tick,
        CompleteTimer
    }

    /// <summary>
    /// Seconds of remaining time covered by one gold when the timer is skipped; see
    /// GetGoldForBoostUpgrade.
    /// </summary>
    public const int GOLD_TIME = 300;

    public const int GOLD = 1;

    public event Action<State> onStateChanged;

    public event Action OnCompleteClick;

    [Header("Toggle")]
    public List<ShopMenu.CarClassToggle> carClasses = new List<ShopMenu.CarClassToggle>();

    [SerializeField] public WorkShopPartSelector partSelector;

    [SerializeField] public WorkShopSlots workShopSlots;

    [SerializeField] ToggleSelector filterCarClass;

    [Header("Label")]
    [SerializeField] UILabel upLabel;
    [SerializeField] UILabel donateLabel;
    [SerializeField] UILabel timeGoldLabel;
    [SerializeField] UILabel timerTxtLabel;

    [Header("Button")]
    [SerializeField] public UIButton menuUpButton;
    [SerializeField] public UIButton timeGoldButton;
    [SerializeField] public UIButton completeBtn;
    [SerializeField] GameObject internetNeeded;

    [Header("Sprite")]
    [SerializeField] UISprite progressSprite;
    [SerializeField] UISprite barAddSprite;
    [SerializeField] UISprite fxCounterSprite;

    [Header("Slider")]
    [SerializeField] UISlider progressSlider;

    State _currentState;

    TimerEventsContainer.TimerAction _timerAction;

    ObscuredInt _currentPrice;

    bool _enableBackButton;

	public InfoCarData.CarClass carClassCurrent {
		get { return InfoCarData.CurrentCarClass(); }
	}

    /// <summary>
    /// True while the profile holds an unfinished or uncollected upgrade.
    /// </summary>
    public bool existSave
    {
        get
        {
            return !(workShop == null);
        }
    }

    /// <summary>
    /// Reads and writes the profile object directly; changes persist only once
    /// Settings.Instance.SaveProfile is called.
    /// </summary>
    public NetworkModel.WorkshopInfo workShop
    {
        get
        {
            return Settings.Instance.profile.ProgressEvents.Workshop;
        }
        set
        {
            Settings.Instance.profile.ProgressEvents.Workshop = value;
        }
    }

    public State currentState
    {
        get
        {
            return _currentState;
        }
        // The setter raises onStateChanged on every assignment, including repeated values and each
        // move back to Idle made by Update.
        private set
        {
            _currentState = value;
            if (onStateChanged != null)
            {
                onStateChanged(_currentState);
            }
        }
    }

    CarInfoDesk carInfoDesk { get { return CarInfoDesk.Instance; } }

    void Awake()
    {
        workShopSlots.onUpgradeListChanged += ChangeState;
		workShopSlots.carClass = InfoCarData.CurrentCarClass();

        menuUpButton.AddOnClick(new EventDelegate(onUpBtnClick));
        timeGoldButton.AddOnClick(new EventDelegate(onTimerGoldBtnClick));
        completeBtn.AddOnClick(new EventDelegate(onCompleteBtnClick));

        progressSprite.fillAmount = 0f;
        progressSlider.value = 0f;

        // Fetched again in WaitForFrame if it is still null at that point.
        _timerAction = TimerEventsContainer.Get(TimerEvents.WorkshopProgress);
    }

    void Start()
    {
        currentState = State.UpdateSlider;

        foreach (var carClass in carClasses)
        {
            // Each iteration's lambda captures its own toggle, because C# gives the foreach
            // variable a fresh copy per iteration.
            carClass.toggle.onChange.Add(new EventDelegate(() => onToggleChange(carClass)));
        }
    }

    public Money GetCurrentCost()
    {
        return new Money(0, _currentPrice);
    }

    void onCompleteBtnClick()
    {
        // The saved car class is used rather than the toggle's selection, so the reward goes to
        // the class the upgrade was started for.
        InfoCarData.CarClass carClass = (InfoCarData.CarClass)workShop.CarClass;
        UpgradeData2.UpgradeCategory category = (UpgradeData2.UpgradeCategory)workShop.UpgradingElement.Category;
        // The reward is the next grade: a grade 2 element yields a grade 3 card.
        UpgradeData2.UpgradeGrade grade = (UpgradeData2.UpgradeGrade)workShop.UpgradingElement.Grade + 1;

        Settings.Instance.AddUpgradeCard(carClass, category, grade);
        // The save is cleared and written before the rebuild, so the WaitForFrame run started by
        // OnEnable finds no save and moves to EmptySlots.
        workShop = null;
        Settings.Instance.SaveProfile();

        // recreate workshop
        OnDisable();
        OnEnable();
        partSelector.Repaint();

        EventsServer.onUpgradePartImproved.Invoke(carClass, category, grade);

        if (OnCompleteClick != null)
        { OnCompleteClick(); }
    }

    /// <summary>
    /// Only the toggle being switched on reacts. While an upgrade is saved, only the class shown on
    /// the bench changes and the slots are not reset.
    /// </summary>
    void onToggleChange(ShopMenu.CarClassToggle carClassToggle)
    {
        if (carClassToggle.toggle.value == true)
        {
            workShopSlots.carClass = carClassToggle.carClass;

            if (existSave == false)
            {
                OnDisable();
                workShopSlots.Repaint();
                currentState = State.EmptySlots;
            }

            partSelector.Repaint();
            partSelector.ResetSelector();
        }
    }

    void onTimerGoldBtnClick()
    {
		Money money = GetCurrentCost();

		// If the gold is spent, a zero-length timer makes DoneTime equal to the current global
		// time. Otherwise the bank opens with the amount that is missing.
		if (money.SpendIt(Money.SpendType.SpeedUpUpgrade)) {
            InitWorkShopTimer(0);
        } else {
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.WorkshopTimerGold, money);
        }
    }

    void onUpBtnClick()
    {

        // Every card on the bench is spent, including the left-slot card at the bottom of the
        // stack.
        foreach (NetworkModel.UpgradeCard upgradeCard in workShopSlots.stackCards)
        {
            Settings.Instance.SpendUpgradeCard(workShopSlots.carClass, (UpgradeData2.UpgradeCategory)upgradeCard.Category, (UpgradeData2.UpgradeGrade)upgradeCard.Grade);
        }

        workShop = new NetworkModel.WorkshopInfo();
        workShop.UpgradingElement = workShopSlots.workShopElement.UpgradingElement;
        workShop.CarClass = (int)workShopSlots.carClass;

        // The duration depends on the car class and the current grade of the upgrading element.
        long time = UpgradeData2.GetTimeForUpgrade(workShopSlots.carClass, (UpgradeData2.UpgradeGrade)workShop.UpgradingElement.Grade);

        InitWorkShopTimer(time);
    }

    void InitWorkShopTimer(long duration)
    {
        // DoneTime is stored as an absolute global time, so the countdown can be recomputed after
        // a restart. The profile is saved before the state moves to SetTimer.
        workShop.DoneTime = Notifications.GetGlobalTime() + duration;
        _timerAction.Start(duration);

        Settings.Instance.SaveProfile();

        currentState = State.SetTimer;
    }

    void ChangeState()
    {
        if (workShopSlots.stackCards.Count == 0)
        { currentState = State.EmptySlots; }
        else
        { currentState = State.NotEmptySlots; }
    }

    /// <summary>
    /// The card enumerated last, which is the bottom card in the left slot, sets the required
    /// value; all other cards add to the collected value. For example, with three cards target
    /// starts at 2, the first two enumerated cards add their values and the third supplies the
    /// requirement. The counter effect shows only when there are at least two cards.
    /// </summary>
    void UpdateSlider()
    {
        if (workShopSlots.stackCards.Count == 0)
        {
            progressSlider.value = 0f;
            fxCounterSprite.gameObject.SetActive(false);
        }
        else
        {
            int target = workShopSlots.stackCards.Count - 1;

            int needUpgradeValue = 0;
            int candidateUpgradevalue = 0;
            fxCounterSprite.gameObject.SetActive(target > 0);
            foreach (NetworkModel.UpgradeCard upgradeCard in workShopSlots.stackCards)
            {
                if (target-- == 0)
                {
                    needUpgradeValue = UpgradeData2.NeedForUpgradeValue((UpgradeData2.UpgradeGrade)upgradeCard.Grade);
                }
                else
                {
                    candidateUpgradevalue += UpgradeData2.AddForUsingUpgradeValue((UpgradeData2.UpgradeGrade)upgradeCard.Grade);
                }
            }

            // A zero requirement would divide by zero, so the slider is left untouched instead.
            if (needUpgradeValue == 0)
            {
                Debug.LogError("needUpgradeValue is 0!");
                return;
            }

            progressSlider.value = Mathf.Clamp01((float)candidateUpgradevalue / needUpgradeValue);
            // Update is called again here so SetUp runs in the same frame; the outer UpdateSlider
            // case then sets Idle, which matches the state the nested call already left.
            if (progressSlider.value == 1)
            {
                currentState = State.Up;
                Update();
            }
        }
    }


    void Update()
    {
        switch (currentState)
        {
            case State.Idle:
                break;
            case State.UpdateSlider:
                UpdateSlider();
                currentState = State.Idle;
                break;
            case State.EmptySlots:
                SetEmptySlots();
                currentState = State.UpdateSlider;
                break;
            case State.NotEmptySlots:
                SetNotEmptySlots();
                currentState = State.UpdateSlider;
                break;
            case State.Up:
                SetUp();
                currentState = State.Idle;
                break;
            case State.SetTimer:
                SetTimer();
                currentState = State.Tick;
                break;
            // Tick repeats every frame until a state change; it drops to Idle once the save has
            // been cleared.
            case State.Tick:
                if (existSave == true)
                {
                    SetTick();
                }
                else
                {
                    currentState = State.Idle;
                }
                break;
            case State.CompleteTimer:
                SetCompleteTimer();
                currentState = State.Idle;
                break;
        }

        // _enableBackButton is true only in the layouts that turn the desk's back button off (Up
        // and NotEmptySlots); there, joystick button 1 resets the bench instead.
        if (Joystick.GetKeyUp(KeyCode.JoystickButton1) && _enableBackButton)
        {
            OnDisable();
            OnEnable();
            partSelector.Repaint();
        }
    }

    void SetCompleteTimer()
    {
        upLabel.gameObject.SetActive(false);
        donateLabel.gameObject.SetActive(false);
        menuUpButton.gameObject.SetActive(false);
        timeGoldButton.gameObject.SetActive(false);
        progressSprite.gameObject.SetActive(true);
        completeBtn.gameObject.SetActive(true);
        barAddSprite.gameObject.SetActive(false);
        progressSlider.gameObject.SetActive(false);

        workShopSlots.ShowMiddleSlot(false);

        if (internetNeeded)
        {
            internetNeeded.SetActive(false);
        }

        partSelector.Enable = false;

        EnableTopInfoDeskBackButtonForJoystick(true);
    }

    void SetTick()
    {
        if (_timerAction != null)
        {
            // Once the timer is finished, the screen moves to CompleteTimer and the skip price
            // goes to zero.
            if (_timerAction.completed)
            {
                timerTxtLabel.text = "00:00:00";
                progressSprite.fillAmount = 1f;
                currentState = State.CompleteTimer;
                _currentPrice = 0;
            }
            else
            {
                float leftSeconds = _timerAction.value;

                // A non-positive local value falls back to the online value and a server check,
                // and the network notice is shown until a positive value returns.
                if (_timerAction.value <= 0)
                {
                    leftSeconds = _timerAction.onlineValue;
                    _timerAction.Check();

                    if (internetNeeded)
                    {
                        internetNeeded.SetActive(true);
                    }
                }
                else
                {
                    _timerAction.PreemptiveCheck();

                    if (internetNeeded)
                    {
                        internetNeeded.SetActive(false);
                    }
                }

                var ts = TimeSpan.FromSeconds(leftSeconds);

                // Shows the remaining hours, minutes and seconds, each padded to two digits.
                timerTxtLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);

                long time = UpgradeData2.GetTimeForUpgrade((InfoCarData.CarClass)workShop.CarClass,
                    (UpgradeData2.UpgradeGrade)workShop.UpgradingElement.Grade);

                // The bar fills in proportion to the time already spent: with 3600 s in total and
                // 900 s left, the fill is 0.75.
                progressSprite.fillAmount = 1f - (float)(ts.TotalSeconds / time);
                _currentPrice = GetGoldForBoostUpgrade(ts.TotalSeconds);
                timeGoldLabel.text = _currentPrice.ToString();
            }
        }

        EnableTopInfoDeskBackButtonForJoystick(true);
    }

    void SetTimer()
    {
        upLabel.gameObject.SetActive(false);
        donateLabel.gameObject.SetActive(false);
        menuUpButton.gameObject.SetActive(false);
        timeGoldButton.gameObject.SetActive(true);
        progressSprite.gameObject.SetActive(true);
        completeBtn.gameObject.SetActive(false);
        barAddSprite.gameObject.SetActive(false);
        progressSlider.gameObject.SetActive(false);

        workShopSlots.ShowMiddleSlot(false);

        // The slots are told a timer is running so Repaint draws only the left element and the
        // right preview.
        if (workShopSlots)
        {
            workShopSlots.fixedForTimer = true;
            workShopSlots.Repaint();
        }

        // The part selector and the class filter are locked in this layout and in SetUp, and
        // unlocked by the two slot layouts and by OnDisable.
        partSelector.Enable = false;
        ScreenController.ScreenInput.SetInput(filterCarClass.gameObject, false);

        if (internetNeeded)
        {
            internetNeeded.SetActive(true);
        }


        EnableTopInfoDeskBackButtonForJoystick(true);
    }

    void SetUp()
    {
        upLabel.gameObject.SetActive(false);
        donateLabel.gameObject.SetActive(false);
        menuUpButton.gameObject.SetActive(true);
        timeGoldButton.gameObject.SetActive(false);
        progressSprite.gameObject.SetActive(false);
        completeBtn.gameObject.SetActive(false);
        barAddSprite.gameObject.SetActive(true);
        progressSlider.gameObject.SetActive(true);
        fxCounterSprite.gameObject.SetActive(false);

        partSelector.Enable = false;
        ScreenController.ScreenInput.SetInput(filterCarClass.gameObject, false);

        workShopSlots.ShowMiddleSlot(true);

        EnableTopInfoDeskBackButtonForJoystick(false);
    }

    void SetNotEmptySlots()
    {
        upLabel.gameObject.SetActive(false);
        donateLabel.gameObject.SetActive(true);
        menuUpButton.gameObject.SetActive(false);
        timeGoldButton.gameObject.SetActive(false);
        progressSprite.gameObject.SetActive(false);
        completeBtn.gameObject.SetActive(false);
        barAddSprite.gameObject.SetActive(false);
        progressSlider.gameObject.SetActive(true);

        partSelector.Enable = true;
        ScreenController.ScreenInput.SetInput(filterCarClass.gameObject, true);

        workShopSlots.ShowMiddleSlot(true);

        EnableTopInfoDeskBackButtonForJoystick(false);
    }

    void SetEmptySlots()
    {
        upLabel.gameObject.SetActive(true);
        donateLabel.gameObject.SetActive(false);
        menuUpButton.gameObject.SetActive(false);
        timeGoldButton.gameObject.SetActive(false);
        progressSprite.gameObject.SetActive(false);
        completeBtn.gameObject.SetActive(false);
        barAddSprite.gameObject.SetActive(false);
        progressSlider.gameObject.SetActive(true);

        partSelector.Enable = true;
        ScreenController.ScreenInput.SetInput(filterCarClass.gameObject, true);

        workShopSlots.ShowMiddleSlot(true);
        // The timer flag is cleared before the repaint so the normal stacked layout returns.
        workShopSlots.fixedForTimer = false;
        workShopSlots.Repaint();

        EnableTopInfoDeskBackButtonForJoystick(true);
    }

    void OnDestroy()
    {
        if (workShopSlots)
        {
            workShopSlots.onUpgradeListChanged -= ChangeState;
        }

        if (menuUpButton)
        {
            menuUpButton.RemoveOnClick(new EventDelegate(onUpBtnClick));
        }
    }

    void OnEnable()
    {
        // Stopping first keeps only one pending WaitForFrame, since OnDisable/OnEnable are also
        // called by hand to rebuild the screen.
        StopAllCoroutines();
        StartCoroutine(WaitForFrame());
    }

    /// <summary>
    /// Has no effect without a joystick or a desk. _enableBackButton is always the opposite of the
    /// desk button's input state.
    /// </summary>
    void EnableTopInfoDeskBackButtonForJoystick(bool state)
    {
        if (InputWrapper.isJoystickConnected && carInfoDesk)
        {
            carInfoDesk.backButton.SetInput(state);
            _enableBackButton = !state;
        }
    }

    /// <summary>
    /// Waits one frame, then restores state from the profile. With a save, the class comes from the
    /// save if the previous screen was UpgradeScreen, and the screen resumes at SetTimer; without
    /// one it starts at EmptySlots.
    /// </summary>
    IEnumerator WaitForFrame()
    {
        yield return null;

		InfoCarData.CarClass carClassForCurrentChapter = carClassCurrent;

        if (existSave == true)
        {
            if (ScreenController.instance.previous is UpgradeScreen)
            {
                carClassForCurrentChapter = (InfoCarData.CarClass)workShop.CarClass;
            }

            SetCurrentCategory(carClassForCurrentChapter);
            workShopSlots.workShopElement = workShop;

			if (_timerAction == null) {
				_timerAction = TimerEventsContainer.Get(TimerEvents.WorkshopProgress);
			}

            currentState = State.SetTimer;
        }
        else
        {

            if (ScreenController.instance.previous is UpgradeScreen)
            {
				// Without a save, coming from UpgradeScreen selects the class from the current
				// career chapter.
				carClassForCurrentChapter = (InfoCarData.CarClass)(Career.currentChapter + 10);
            }

            SetCurrentCategory(carClassForCurrentChapter);
            currentState = State.EmptySlots;
        }
    }

    void SetCurrentCategory(InfoCarData.CarClass carClass)
    {
        // If no toggle matches, only the bench's class is updated.
        ShopMenu.CarClassToggle carClassToggle = carClasses.Find(a => a.carClass == carClass);

        if (carClassToggle != null)
        {
            carClassToggle.toggle.value = true;
        }

        workShopSlots.carClass = carClass;
    }

    /// <summary>
    /// Integer division with a minimum of one: 1000 s gives 3 gold and 299 s gives 0, which is
    /// raised to 1. The cast applies to seconds before the division.
    /// </summary>
    public static int GetGoldForBoostUpgrade(double seconds)
    {
        int price = (int)seconds / GOLD_TIME;
        if (price < 1) price = 1;
        return price;
    }

    /// <summary>
    /// Each reference is null-checked because this runs during teardown as well as when called by
    /// hand. It resets the slider and bench and unlocks the selector and class filter.
    /// </summary>
    void OnDisable()
    {
        // check exist set
        if (progressSlider)
        {
            progressSlider.value = 0f;
        }

        if (workShopSlots)
        {
            workShopSlots.ResetSlots();
        }

        if (partSelector)
        {
            partSelector.Enable = true;
        }

        if (filterCarClass)
        {
            ScreenController.ScreenInput.SetInput(filterCarClass.gameObject, true);
        }
    }

    void OnValidate()
    {
        partSelector.MustBeNotNull();
        workShopSlots.MustBeNotNull();

        upLabel.MustBeNotNull();
        donateLabel.MustBeNotNull();
        progressSlider.MustBeNotNull();
        menuUpButton.MustBeNotNull();
        timeGoldButton.MustBeNotNull();
        timerTxtLabel.MustBeNotNull();

        progressSprite.MustBeNotNull();
        timeGoldLabel.MustBeNotNull();
        completeBtn.MustBeNotNull();
        barAddSprite.MustBeNotNull();
        fxCounterSprite.MustBeNotNull();
    }
}
