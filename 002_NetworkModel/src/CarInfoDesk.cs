/*
 * Drives the top info bar: every frame it shows the current car's rating, the gas count, the fame
 * level and progress slider, and the championship block, and it decides which of the back, bank
 * and options buttons are shown. Awake keeps the first instance as the static Instance and logs an
 * error for any later one. UpdateBackBtnGroup is subscribed to the screen controller's
 * stack-changed event from Start until OnDestroy. It also reruns when the car changes, when
 * bankButtonEnable is set, on enable, and when the static forceUpdateButtons flag is raised. Fame
 * level and progress are saved to statics on disable, so the next enabled instance starts from
 * them and animates onward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarInfoDesk : MonoBehaviour
{
    /// <summary>
    /// A logo object that UpdateInfo shows only while the current car's class is one of its listed
    /// classes.
    /// </summary>
    [Serializable]
    public class CarClassLogo
    {
        public GameObject carClassLogo;

        public List<InfoCarData.CarClass> classes = new List<InfoCarData.CarClass>();
    }

    private static CarInfoDesk _instance = null;

    [Header("Raiting")]
    public UILabel raitingLabel;

    public UILabel raitingLabelEnd;

    public UIWidget ratingUpdateAnim;

    public UILabel fullName;

    public UIButton backButton;

    public UILabel backTxt;

    public UILabel backToGarageTxt;

    public UIButton optionsButton;

    [SerializeField]
    public UIButton bankButton;

    [SerializeField]
    public UIButton bankCommonButton;

    [Header("Buttons")]
    public bool backButtonEnable = true;

    [Space(10f)]
    [SerializeField]
    private List<string> screensWithoutBackButton = new List<string>();

    [SerializeField]
    private List<string> screensWithoutBank = new List<string>();

    private bool _bankButtonEnable = true;

    /// <summary>
    /// The -1 start value makes the first call of SetRatingText or SetFameLevelText write the
    /// labels for any non-negative value.
    /// </summary>
    private int _cachedRatingValueFirst = -1;
    private int _cachedRatingValueSecond = -1;
    private int _cachedFameLevel = -1;

    [Header("Gas")]
    [SerializeField]
    private UILabel gasCountTxt;
    [SerializeField]
    private UIButton gasButton;

    [Header("Fame")]
    public UILabel fameLabel;

    public UISlider fameSlider;

    [Header("Championship")]
    [SerializeField]
    private GameObject champRoot;
    [SerializeField]
    private UIButton champBtnRules;
    [SerializeField]
    private ChampionshipTopInfoDeskPlace[] champPlaces;

    private EventDelegate dlgt;
    public List<CarClassLogo> classes = new List<CarClassLogo>();
    private NetworkModel.Car carModel;
    /// <summary>
    /// These statics outlive instances: OnDisable writes them and OnEnable reads them. While a
    /// level-up fill plays, lastFameLevel is the level still on screen.
    /// </summary>
    private static int lastFameLevel;
    private static float lastFameValue;

    /// <summary>
    /// The next Update of an enabled instance reruns the button layout and then clears this flag.
    /// </summary>
    public static bool forceUpdateButtons;

    private bool showDoubleDrop;

    private bool ratingUpdating;

    public bool bankButtonEnable
    {
        get
        {
            return _bankButtonEnable;
        }
        // Setting the flag relays out the buttons at once, because the bank and options rules read
        // it.
        set
        {
            _bankButtonEnable = value;
            UpdateBackBtnGroup();
        }
    }

    public static CarInfoDesk Instance
    {
        get
        {
            return _instance;
        }
    }

    private ScreenController screenController
    {
        get
        {
            return ScreenController.instance;
        }
    }

    /// <summary>
    /// True only when a tournament is current, it is championship day, and the underground or
    /// result screen is somewhere in the stack.
    /// </summary>
    private bool showChampionshipBar
    {
        get
        {
            bool result = false;
            if (Tournament.current != null && Championship.IsChampionshipDay())
            {
                result = screenController.ScreenInStack<UndergroundScreen>() || screenController.ScreenInStack<ResultScreen>();
            }
            return result;
        }
    }

    private void Awake()
    {
        dlgt = new EventDelegate(UpdateBackBtnGroup);
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Debug.LogError("Multiply instance of TopInfoDesk!", this);
        }
    }

    private void Start()
    {
        if (screenController != null)
        {
            screenController.onScreenStackChanged.Add(dlgt);
        }
    }

    private void OnDestroy()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        // The same delegate object that Start added is removed here, so the subscription is found
        // and dropped.
        if (screenController != null)
        {
            screenController.onScreenStackChanged.Remove(dlgt);
        }
    }

    /// <summary>
    /// Restores the saved fame state, then runs one Update so every label is correct before the
    /// first frame is drawn.
    /// </summary>
    private void OnEnable()
    {
        fameLabel.text = lastFameLevel.ToString();
        fameSlider.value = lastFameValue;
        Update();
        UpdateBackBtnGroup();
    }

    private void OnDisable()
    {
        if (!Settings.Exiting)
        {
            lastFameLevel = (Fame.instance ? Fame.instance.level : 0);
            lastFameValue = (Fame.instance ? Fame.instance.GetFameProgress() : 0f);
        }
    }

    /// <summary>
    /// Label text is assigned only when a value changes, so the labels are not rewritten every
    /// frame.
    /// </summary>
    private void SetRatingText(int first, int second)
    {
        if (_cachedRatingValueFirst != first)
        {
            raitingLabel.text = first.ToString();
            _cachedRatingValueFirst = first;
        }
        if (_cachedRatingValueSecond != second)
        {
            raitingLabelEnd.text = second.ToString();
            _cachedRatingValueSecond = second;
        }
    }

    private void SetFameLevelText(int fameLevel)
    {
        if (_cachedFameLevel != fameLevel)
        {
            fameLabel.text = fameLevel.ToString();
            _cachedFameLevel = fameLevel;
        }
    }

    private void Update()
    {
        if (forceUpdateButtons)
        {
            UpdateBackBtnGroup();
            forceUpdateButtons = false;
        }
        if (carModel != Settings.Instance.currentCar)
        {
            carModel = Settings.Instance.currentCar;
            UpdateInfo();
        }
        if (carModel != null && raitingLabel != null)
        {
            // The rating is split into a whole part and one tenths digit. For example, 4.37 gives
            // first = 4 and second = floor(0.37 * 10) = 3.
            int first = Mathf.FloorToInt((float)carModel.Rating);
            int second = Mathf.FloorToInt(((float)carModel.Rating - (float)first) * 10f);
            SetRatingText(first, second);
        }
        GasData gasData = InfoCarData.instance.gasData;
        int amountInt = gasData.GetAmountInt();
        gasCountTxt.text = $"{amountInt}/{gasData.maxGasAmount}";
        int fameLevel = Fame.instance ? Fame.instance.level : 0;
        // On a level-up the slider fills at about 1 per second until it reaches 1 (or is already
        // at 0). Then the shown level jumps straight to the new level and the slider restarts from
        // 0. For example, with the slider at 0.6 the label changes after about 0.4 s. A jump of
        // several levels still plays a single fill.
        if (fameLevel > lastFameLevel)
        {
            if (fameSlider.value >= 1f || fameSlider.value <= 0f)
            {
                lastFameLevel = fameLevel;
                fameSlider.value = 0f;
            }
            else
            {
                fameSlider.value += Mathf.Sign(fameLevel - lastFameLevel) * Time.deltaTime;
            }
        }
        else
        {
            float fameProgress = Fame.instance ? Fame.instance.GetFameProgress() : 0f;
            // Closes the fraction deltaTime of the remaining gap each frame, so the slider eases
            // toward the real progress. At 60 fps that is about 1.7% of the gap per frame.
            fameSlider.value += (fameProgress - fameSlider.value) * Time.deltaTime;
        }
        // Shows lastFameLevel rather than the live level, so the number changes only when the fill
        // above completes.
        SetFameLevelText(lastFameLevel);
        // The rating label and the updating animation are swapped only when the updating state
        // changes.
        if (Settings.Instance && Settings.Instance.IsRatingUpdating != ratingUpdating)
        {
            ratingUpdating = Settings.Instance.IsRatingUpdating;
            raitingLabel.gameObject.SetActive(!ratingUpdating);
            ratingUpdateAnim.gameObject.SetActive(ratingUpdating);
        }
        // The championship block is toggled on championship day, and its place entries are
        // repainted every frame while it is shown.
        if (champRoot)
        {
            bool isChampionshipDay = Championship.IsChampionshipDay();
            if (champRoot.activeSelf != isChampionshipDay)
            {
                champRoot.SetActive(isChampionshipDay);
            }
            if (champBtnRules && champBtnRules.isEnabled != isChampionshipDay)
            {
                champBtnRules.isEnabled = isChampionshipDay;
            }
            if (isChampionshipDay && champPlaces != null)
            {
                for (int i = 0; i < champPlaces.Length; i++)
                {
                    champPlaces[i].Repaint();
                }
            }
        }
    }

    /// <summary>
    /// Looks up the car by its model name to set the full name and the class logos, then relays out
    /// the buttons.
    /// </summary>
    private void UpdateInfo()
    {
        if (InfoCarData.instance == null)
        {
            return;
        }
        InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName(carModel.Model);
        if (fullName != null)
        {
            fullName.text = info.fullName;
        }
        foreach (CarClassLogo @class in classes)
        {
            @class.carClassLogo.SetActive(@class.classes.Contains(info.carClass));
        }
        UpdateBackBtnGroup();
    }

    /// <summary>
    /// The back button needs backButtonEnable, a current screen name not in
    /// screensWithoutBackButton, and neither the result screen nor the HUD on top. Its label
    /// switches to the back-to-garage text while the map screen is active and neither the bank nor
    /// the gas popup is on top. The bank buttons follow bankButtonEnable filtered by
    /// screensWithoutBank.
    /// </summary>
    public void UpdateBackBtnGroup()
    {
        string currentScreen = screenController.currentScreen;
        bool garageOnTop = screenController.IsTop<GarageMenu>();
        bool mapOnTop = screenController.IsTop<MapScreen>();
        bool resultOnTop = screenController.IsTop<ResultScreen>();
        bool hudOnTop = screenController.IsTop<HudParts>();
        bool showBackToGarage = screenController.ScreenIsActive<MapScreen>() && !screenController.IsTop<BankScreen>() && !screenController.IsTop<GasPopup>();
        showDoubleDrop = (garageOnTop || mapOnTop);
        bool isEnabled = backButtonEnable;
        foreach (string screenName in screensWithoutBackButton)
        {
            isEnabled &= (currentScreen != screenName);
        }
        isEnabled &= (!resultOnTop && !hudOnTop);
        backButton.gameObject.SetActive(isEnabled);
        backButton.isEnabled = isEnabled;
        backTxt.gameObject.SetActive(!showBackToGarage);
        backToGarageTxt.gameObject.SetActive(showBackToGarage);
        bool bankEnabled = bankButtonEnable;
        foreach (string screenName in screensWithoutBank)
        {
            bankEnabled &= (currentScreen != screenName);
        }
        ScreenInputSupport.SetInput(bankButton, bankEnabled);
        ScreenInputSupport.SetInput(bankCommonButton, bankEnabled);
        OptionsScreen screen = screenController.GetScreen<OptionsScreen>(false);
        bool optionsOnTop = screen && screenController.IsTop<OptionsScreen>();
        // The options button appears only when the back button is hidden, the result screen or
        // garage is on top, options is not on top, and bankButtonEnable is set. It reads the raw
        // flag, not the per-screen bank result.
        bool active = !optionsOnTop && (resultOnTop || garageOnTop) && bankButtonEnable && !isEnabled;
        optionsButton.gameObject.SetActive(active);
    }

    public void EnableGasButton(bool state)
    {
        gasButton.isEnabled = state;
    }
}
