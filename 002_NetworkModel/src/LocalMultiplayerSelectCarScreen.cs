/*
 * Runs car selection for two local players in split screen and launches the race once both have
 * picked. OnPush fills each player's car list for the current car class and shows the win tallies.
 * Each player's OnSelectCar re-checks both selections; when both are chosen, a countdown starts on
 * both timers. Only the left timer's completion builds a LevelData copy holding both player cars
 * and loads its scene. Clearing a selection returns to ChooseCar, which hides the timers. Car
 * class, win tallies and AI opponent count come from the SplitCarsTexturesHolder singleton, which
 * also receives the chosen textures and names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalMultiplayerSelectCarScreen : IScreen
{
    [SerializeField]
    private LevelsSequence levels;

    [SerializeField] 
    private SplitCars splitCars;
    
    [Space(10), SerializeField]
    public LocalMultiplayerSelectCarPlayer playerLeft;
    [SerializeField]
    public LocalMultiplayerSelectCarPlayer playerRight;

    [Space(10), SerializeField] 
    private GameObject vsGO;

    [Space(10), SerializeField]
    private TimerContainer timerContainer;
    [SerializeField]
    private TimerContainer timerContainerRight;

    [Space(10), SerializeField] 
    private UIButton backBtn;
    
    [Space(10)]
    public TvOSControl tvOsControlLeft;
    public TvOSControl tvOsControlRight;

    [Space(10), SerializeField] 
    private UILabel winsLeftTxt;
    [SerializeField] 
    private UILabel winsRightTxt;
    
    [SerializeField] 
    private UILabel loseLeftTxt;
    [SerializeField] 
    private UILabel loseRightTxt;
    
    [SerializeField] 
    private UILabel nextRaceTxt;

    /// <summary>
    /// The car class is read from the shared holder, not from a field of this screen.
    /// </summary>
    private InfoCarData.CarClass currentCarClass => SplitCarsTexturesHolder.Instance.carClass;
    
    private UIToggle selectedCategory;

    /// <summary>
    /// Per-class cache of the car lists built for each side, filled on first use by
    /// LoadCarsByCategory.
    /// </summary>
    private Dictionary<InfoCarData.CarClass, List<CarList.CarData>> carDictLeft = new Dictionary<InfoCarData.CarClass, List<CarList.CarData>>();
    private Dictionary<InfoCarData.CarClass, List<CarList.CarData>> carDictRight = new Dictionary<InfoCarData.CarClass, List<CarList.CarData>>();

    /// <summary>
    /// Raised once both players have a selection, after the countdown has started.
    /// </summary>
    public event Action OnBothSelected;

    public enum State
    {
        None,
        ChooseCar,
        BothSelected
    }

    [SerializeField]
    private int secondsToStart = 5;

    private bool raceStarted = false;

    private void Start()
    {
        splitCars.Init(false);
        
        // Starting in None hides both timers and shows the versus object before any selection
        // event.
        SetState(State.None);
        
        playerLeft.OnSelectCar += PlayerLeft_OnSelectCar;
        playerRight.OnSelectCar += PlayerRight_OnSelectCar;
    }
    
    private void TimerContainer_OnComplete()
    {
        // The chapter level is picked by the car class's integer value minus 11.
        var data = splitCars.ChapterLevel((int)currentCarClass - 11);

        // Works on an instantiated copy, so the source level object is left unchanged while both
        // player cars are added.
        var levelData = Instantiate(data.gameObject).GetComponent<LevelData>();
        AddCar(levelData, "player1", playerLeft.selected);
        AddCar(levelData, "player2", playerRight.selected);
        levelData.SplitScreen = true;
        levelData.levelsSequence = levels;

        // The copy and the holder are kept across the scene load, and the copy is also registered
        // in GarageInitializer.destroyOnLoad.
        DontDestroyOnLoad(levelData);
        
        DontDestroyOnLoad(SplitCarsTexturesHolder.Instance);
        
        GarageInitializer.destroyOnLoad.Add(levelData.gameObject);
        
        Settings.Instance.levelData = levelData; 
        
        SplitCarsTexturesHolder.Instance.carTextureLeft = playerLeft.MainTexture;
        SplitCarsTexturesHolder.Instance.carTextureRight = playerRight.MainTexture;

        SplitCarsTexturesHolder.Instance.carNameLeft = playerLeft.modelName;
        SplitCarsTexturesHolder.Instance.carNameRight = playerRight.modelName;

        // Trims opponents to the holder's aiOpponents count: 5 opponents with aiOpponents 2
        // removes 3 starting at index 2, while an aiOpponents of 5 or more removes nothing.
        if (levelData.opponentData.Count > 0)
        {
            var aiCarCount = SplitCarsTexturesHolder.Instance.aiOpponents;

            if (levelData.opponentData.Count - aiCarCount > 0)
            {
                levelData.opponentData.RemoveRange(aiCarCount, levelData.opponentData.Count - aiCarCount);
            }
        }
        
        // This screen's name is pushed under the Screen key of the shared data before the scene
        // load.
        var prevScreenName = ScreenController.GetName<LocalMultiplayerSelectCarScreen>();
        if (prevScreenName != null)
            Settings.Instance.SharedData.Push("Screen", prevScreenName);
        raceStarted = true;
        ActionButton.LoadScene(levelData.sceneName, levelData, null);
    }
    
    /// <summary>
    /// Builds a car entry for one player from its selected car data. Paint and preset come from the
    /// selection, upgrades are rebuilt per category, and the rating is forced to the car's
    /// forcedRating. The entry is added to playerData, not opponentData.
    /// </summary>
    public static void AddCar(LevelData currentLevel, string playerName, CarList.CarData selected)
    {
        var playerCar = new LevelData.OpponentCar("player", selected.name, playerName);
        playerCar.DefinePaint = true;
        playerCar.PresetId = selected.presetId;

        playerCar.upgrades = new UpgradeData2.UpgradeList(false);
        foreach (var upgrade in selected.categories)
        {
            // Each grade takes count slots, filled in order from the first.
            int slot = 0;
            // Slot numbering restarts for each category: grades A x2 then B x1 fill slots 0 and 1
            // with A and slot 2 with B.
            foreach (var lvl in upgrade.upgrades)
            {
                for (int i = 0; i < lvl.count; i++)
                    playerCar.upgrades.SetUpgrade(upgrade.cat, lvl.grade, slot++);
            }
        }

        playerCar.RuntimeRating = selected.forcedRating;

        currentLevel.playerData.Add(playerCar);
    }
    
    private void PlayerRight_OnSelectCar(bool selected)
    {
        CheckBothPlayerSelectedCar();
    }

    private void PlayerLeft_OnSelectCar(bool selected)
    {
        // Only the left player's choice toggles the back button's input; once left has selected a
        // car, the back button stops taking input.
        ScreenInputSupport.SetInput(backBtn, !selected);
        CheckBothPlayerSelectedCar();
    }

    private void CheckBothPlayerSelectedCar()
    {
        if (playerLeft.isCarSelected && playerRight.isCarSelected)
        {
            SetState(State.BothSelected);
            // Turns off this screen's input acceptance and hides both players' buttons once the
            // countdown begins.
            this.input.inputAccept = false;
            playerLeft.HideButtons();
            playerRight.HideButtons();

            if (this.OnBothSelected != null)
                this.OnBothSelected();
        }
        else
        {
            SetState(State.ChooseCar);
        }
    }

    private void SetState(State state)
    {
        if (state == State.BothSelected)
        {
            // Only the left timer carries the completion callback, so the race loads once; the
            // right timer only mirrors the countdown.
            SetTimer(timerContainer, TimerContainer_OnComplete, true);
            SetTimer(timerContainerRight, null, true);

            if (vsGO)
            {
                vsGO.SetActive(false);
            }
        }
        else
        {
            SetTimer(timerContainer, TimerContainer_OnComplete, false);
            SetTimer(timerContainerRight, null, false);

            if (vsGO)
            {
                vsGO.SetActive(true);
            }
        }
    }

    private void SetTimer(TimerContainer timer, Action onComplete, bool activate)
    {
        if (timer)
        {
            timer.gameObject.SetActive(activate);
            // A missing timer is skipped; an activated one starts its countdown from
            // secondsToStart.
            if (activate)
                timer.StartTimer(secondsToStart, onComplete, true);
        }
    }
    
    private void LoadCarsByCategory(InfoCarData.CarClass carClass)
    {
        // Lists for a class are built once and reused on later pushes; the left player then
        // defaults to car 0 and the right to car 1.
        if (!carDictLeft.ContainsKey(carClass))
        {
            var listsTpl = LocalMultiplayerCarFactory.GetCarsByCategory(carClass, splitCars);
            carDictLeft.Add(carClass, listsTpl._1);
            carDictRight.Add(carClass, listsTpl._2);
        }
        
        playerLeft.SetCars(carDictLeft[carClass]);
        playerRight.SetCars(carDictRight[carClass]);

        playerLeft.SelectCar(0);
        playerRight.SelectCar(1);
    }

    private void Repaint()
    {
        LoadCarsByCategory(currentCarClass);

        winsLeftTxt.text = SplitCarsTexturesHolder.Instance.winsLeft.ToString();
        winsRightTxt.text = SplitCarsTexturesHolder.Instance.winsRight.ToString();
        
        // Each side's losses mirror the other side's wins.
        if (loseLeftTxt)
            loseLeftTxt.text = winsRightTxt.text;
        if (loseRightTxt)
            loseRightTxt.text = winsLeftTxt.text;
        
        // The next-race label is hidden before the first race, when both win counts are 0.
        if (nextRaceTxt)
            nextRaceTxt.gameObject.SetActive(!SplitCarsTexturesHolder.Instance.isFirstRace);
    }
    
    public override void OnPush()
    {
        base.OnPush();
        Repaint();
    }

    public override void OnPop()
    {
        base.OnPop();
        // Leaving this screen pushes the local multiplayer main screen as a popup unless it is
        // already on the stack.
        if (!ScreenController.instance.ScreenInStack<LocalMultiplayerMainScreen>())
            ScreenController.instance.PushPopup<LocalMultiplayerMainScreen>();
    }
}
